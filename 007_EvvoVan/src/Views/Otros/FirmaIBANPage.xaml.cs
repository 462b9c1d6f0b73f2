/*
 * Hosts a .NET MAUI page bound to an injected FirmaIBANViewModel, which is kept both as the
 * binding context and in a field. Shell navigation passes a SolicitudVacaciones under "DATOS" and
 * two Documento values that are copied onto the view model. Tapping an editor's error icon shows
 * its help text in an error popup, and a button clears and closes that popup. The loading popup
 * cannot close while the view model is busy.
 */
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.ViewModels.Otros;
using DevExpress.Maui.Core.Internal;

namespace EvvoVan.Views.Otros;

public partial class FirmaIBANPage : ContentPage, IQueryAttributable
{
    FirmaIBANViewModel _viewModel;

    public FirmaIBANPage(FirmaIBANViewModel viewModel)
	{
		try
        {
            InitializeComponent();
            this.Title = RoutesHelper.PageFirmaIBAN.PageTitle;
            this.BindingContext = viewModel;
            // The field lets the query and popup handlers reach the same view model that the
            // bindings use.
            this._viewModel = viewModel;
        }
        catch (Exception ex)
        {

        }
	}


    void IQueryAttributable.ApplyQueryAttributes(IDictionary<string, object> query)
    {
        try
        {
            if (query != null)
            {
                // A missing key yields null. A value of another type throws, and the catch then
                // skips the later image assignments.
                _viewModel.Solicitud = (SolicitudVacaciones)query.GetValueOrDefault("DATOS");
                _viewModel.Imagen1 = (Documento)query.GetValueOrDefault("Imagen1");
                _viewModel.Imagen2 = (Documento)query.GetValueOrDefault("Imagen2");
            }

        }
        catch (Exception ex)
        {

        }
    }


    private void ErrorIconClicked(object sender, EventArgs e)
    {
        try
        {
            // Only these three editor types supply text. For any other sender, the previous label
            // text stays and the popup still opens.
            if (sender is DevExpress.Maui.Editors.TextEdit texto)
            {
                this.lblError.Text = texto.HelpText;
            }
            else
            {
                if (sender is DevExpress.Maui.Editors.ComboBoxEdit combo)
                {
                    this.lblError.Text = combo.HelpText;
                }
                else
                {
                    if (sender is DevExpress.Maui.Editors.DateEdit fecha)
                    {
                        this.lblError.Text = fecha.HelpText;
                    }
                }
            }
            this.popUpError.IsOpen = true;
        }
        catch (Exception ex)
        {

        }
    }

    private void Button_Clicked(object sender, EventArgs e)
    {
        try
        {
            this.lblError.Text = "";
            this.popUpError.IsOpen = false;
        }
        catch (Exception ex)
        {

        }
    }

    private void popUpCargando_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        try
        {
            if (this._viewModel != null)
            {
                if (this._viewModel.IsBusy)
                {
                    // Cancelling keeps the loading popup open until IsBusy turns false.
                    e.Cancel = true;
                }
            }
        }
        catch (Exception ex)
        {
        }
    }
}
