/*
 * A MAUI page for uploading documents that binds to the view model it is given and loads that
 * model's data once the upload button has loaded. A tapped label or a back button returns through
 * the app's main-page navigation service. Editor error icons copy the tapped editor's help text
 * into an error popup, which a button clears and closes. A loading popup refuses to close while
 * the view model reports it is busy.
 */
using System;
using System.ComponentModel;
using EvvoVan.Helpers;
using EvvoVan.ViewModels.Documentos;
using Microsoft.Maui.Controls;
using Plugin.LocalNotification;

namespace EvvoVan.Views.Documentos;

public partial class ActSubDocumentosPage : ContentPage
{
    /// <summary>
    /// Kept so event handlers can reach the view model; it stays null if setup throws before it is
    /// assigned, which the handlers' null checks allow for.
    /// </summary>
    private readonly ActSubDocumentosViewModel _viewModel;
    public ActSubDocumentosPage(ActSubDocumentosViewModel viewModel)
	{
        try
        {
            InitializeComponent();
            Title = RoutesHelper.PageActSubDocumentos.PageTitle;
            BindingContext = viewModel;
            _viewModel = viewModel;
        }
        catch (Exception ex)
        {

        }
    }

    private async void lblConsultarMisDocs_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            await App.miMainPage.NavigationService.PopAsync();
        }
        catch (Exception ex)
        {

        }
    }

    private void ErrorIconClicked(object sender, EventArgs e)
    {
        try
        {
            // Only these three editor types set the message; any other sender opens the popup with
            // whatever text it already holds.
            if (sender is DevExpress.Maui.Editors.TextEdit)
            {
                lblError.Text = ((DevExpress.Maui.Editors.TextEdit)sender).HelpText;
            }
            else if (sender is DevExpress.Maui.Editors.ComboBoxEdit)
            {
                lblError.Text = ((DevExpress.Maui.Editors.ComboBoxEdit)sender).HelpText;
            }
            else if (sender is DevExpress.Maui.Editors.DateEdit)
            {
                lblError.Text = ((DevExpress.Maui.Editors.DateEdit)sender).HelpText;
            }

            popUpError.IsOpen = true;
        }
        catch (Exception ex)
        {
        }
    }

    private void Button_Clicked(object sender, EventArgs e)
    {
        try
        {
            // Clearing the text keeps a later error icon from a non-matching sender from showing a
            // stale message.
            lblError.Text = "";

            popUpError.IsOpen = false;
        }
        catch (Exception ex)
        {

        }
    }

    private void btnVolver_Clicked(object sender, EventArgs e)
    {
        try
        {
            App.miMainPage.NavigationService.PopAsync();
        }
        catch (Exception ex)
        {

        }
    }

    private void btnSubir_Loaded(object sender, EventArgs e)
    {
        try
        {
            if (_viewModel != null)
            {
                // Loading is tied to the button's Loaded event, so data is fetched once the view
                // is built.
                _viewModel.CargaDatos();
            }
        }
        catch (Exception ex)
        {

        }
    }

    private void popUpCargando_Closing(object sender, CancelEventArgs e)
    {
        try
        {
            if (_viewModel != null)
            {
                // Cancelling the close keeps the loading popup up until the view model's busy flag
                // is cleared.
                if (_viewModel.IsBusy)
                    e.Cancel = true;
            }
        }
        catch (Exception ex)
        {

        }
    }
}
