/*
 * Edits a study record on a page bound to the view model passed to the constructor. A "NUEVO"
 * query value of "S" switches the title and relabels the delete button. When the save button
 * loads, the view model's data loading starts in the background, and the loading popup refuses to
 * close while the view model reports IsBusy. Tapping an editor's error icon shows that editor's
 * help text in a popup.
 */
using EvvoVan.Helpers;
using EvvoVan.Services;
using EvvoVan.ViewModels.MisDatos;
using DevExpress.Maui.Controls;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Editors;
using System.ComponentModel;

namespace EvvoVan.Views.Datos;

public partial class ActEstudiosPage : ContentPage, IQueryAttributable
{
	/// <summary>
	/// Kept alongside BindingContext so the handlers can reach the view model without casting.
	/// </summary>
	ActEstudiosViewModel _viewModel;

	public ActEstudiosPage(ActEstudiosViewModel viewModel)
	{
        try
        {
            InitializeComponent();
            Title = RoutesHelper.PageActEstudios.PageTitle;
            BindingContext = viewModel;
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
            if (query != null)
            {
                // A missing key yields null, which is not "S", so the page keeps its default
                // title; a non-string value makes the cast throw, which the empty catch absorbs.
                if ((string)query.GetValueOrDefault("NUEVO") == "S")
                {
                    Title = "Nuevo estudio";
                    btnEliminar.Text = "Cancelar";
                }
            }         
        }
        catch (Exception)
        {
        }
    }

    private void btnVolver_Clicked(object sender, EventArgs e)
    {
        try
        {
            App.miMainPage.NavigationService.PopAsync();
        }
        catch (Exception)
        {
        }
    }

    private void ErrorIconClicked(object sender, EventArgs e)
    {
        try
        {
            if (sender is TextEdit textEdit)
                lblError.Text = textEdit.HelpText;
            else if (sender is ComboBoxEdit comboEdit)
                lblError.Text = comboEdit.HelpText;
            else if (sender is DateEdit dtEdit)
                lblError.Text = dtEdit.HelpText;
            // Opens even when the sender is none of the three editor types, showing whatever text
            // lblError already held.
            popUpError.IsOpen = true;
        }
        catch (Exception)
        {
        }
    }

    private void Button_Clicked(object sender, EventArgs e)
    {
        try
        {
            // Clears the text before closing, so the popup never briefly shows an old message.
            lblError.Text = "";
            popUpError.IsOpen = false;
        }
        catch (Exception)
        {
        }
    }

    private void btnGuardar_Loaded(object sender, EventArgs e)
    {
        try
        {
            if (_viewModel != null)
            {
                // CargaDatos runs on the thread pool and is not awaited, so the page appears
                // before data arrives, and errors inside the task bypass this catch.
                Task.Run(() =>
                {
                    return _viewModel.CargaDatos();
                });
            }
        }
        catch (Exception)
        {
        }
    }

    private void popUpCargando_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        try
        {
            if (_viewModel != null)
            {
                // Cancelling the close keeps the loading popup on screen until the view model is
                // no longer busy.
                if (_viewModel.IsBusy)
                    e.Cancel = true;
            }
        }
        catch (Exception)
        {
        }
    }
}
