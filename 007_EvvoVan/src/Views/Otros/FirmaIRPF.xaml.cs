/*
 * Connects a page to FirmaIRPFViewModel: navigation passes a DatosIRPF object under the "DATOS"
 * query key, and the page hands it to the view model. Editor error icons open an error popup that
 * shows that editor's help text, and a button clears and closes it. While the view model is busy,
 * the loading popup cannot close and btnVolver does nothing. Every handler swallows its
 * exceptions.
 */
namespace EvvoVan.Views.Otros;

using EvvoVan.Helpers;
using EvvoVan.ViewModels.Otros;
using EvvoVan.Models;
using System.ComponentModel;

public partial class FirmaIRPF : ContentPage, IQueryAttributable
{
    private FirmaIRPFViewModel _viewModel;

    public FirmaIRPF(FirmaIRPFViewModel viewModel)
    {
        try
        {
            InitializeComponent();

            this.Title = RoutesHelper.PageFirmaIRPF.PageTitle;
            // The field is set after InitializeComponent, so if that call throws, _viewModel stays
            // null; the null-conditional checks in the handlers below allow for this.
            this.BindingContext = viewModel;
            _viewModel = viewModel;
        }
        catch (Exception)
        {
        }
    }

    void IQueryAttributable.ApplyQueryAttributes(IDictionary<string, object> query)
    {
        try
        {
            if (query is not null)
            {
                // If the value under "DATOS" is of another type, the cast throws and the catch
                // leaves DatosIRPF unchanged.
                _viewModel.DatosIRPF = (DatosIRPF)DevExpress.Maui.Core.Internal.CastHelper.GetValueOrDefault<string, object>(query, "DATOS");
            }
        }
        catch (Exception)
        {
        }
    }

    private void ErrorIconClicked(object sender, EventArgs e)
    {
        try
        {
            // Only these four editor types copy their HelpText; any other sender keeps the
            // previous label text, but the popup still opens.
            if (sender is DevExpress.Maui.Editors.TextEdit)
            {
                var txtedit = (DevExpress.Maui.Editors.TextEdit)sender;
                lblError.Text = txtedit.HelpText;
            }
            else if (sender is DevExpress.Maui.Editors.ComboBoxEdit)
            {
                var txtedit = (DevExpress.Maui.Editors.ComboBoxEdit)sender;
                lblError.Text = txtedit.HelpText;
            }
            else if (sender is DevExpress.Maui.Editors.DateEdit)
            {
                var txtedit = (DevExpress.Maui.Editors.DateEdit)sender;
                lblError.Text = txtedit.HelpText;
            }
            else if (sender is DevExpress.Maui.Editors.PasswordEdit)
            {
                var txtedit = (DevExpress.Maui.Editors.PasswordEdit)sender;
                lblError.Text = txtedit.HelpText;
            }

            popUpError.IsOpen = true;
        }
        catch (Exception)
        {
        }
    }

    void Button_Clicked(System.Object? sender, System.EventArgs e)
    {
        try
        {
            lblError.Text = "";
            popUpError.IsOpen = false;
        }
        catch (Exception)
        {
        }
    }

    private void popUpCargando_Closing(object sender, CancelEventArgs e)
    {
        try
        {
            if (_viewModel?.IsBusy == true)
            {
                // Cancelling the close keeps the loading popup visible until IsBusy turns false.
                e.Cancel = true;
            }
        }
        catch (Exception)
        {
        }
    }

    private async void btnVolver_Clicked(object? sender, EventArgs e)
    {
        try
        {
            // When _viewModel is null, the comparison is false, so Cancelar is not called.
            if (_viewModel?.IsBusy == false)
            {
                await _viewModel.Cancelar();
            }
        }
        catch (Exception)
        {
        }
    }
}
