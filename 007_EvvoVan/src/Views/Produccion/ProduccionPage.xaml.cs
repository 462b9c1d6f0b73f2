/*
 * Code-behind for a MAUI page that resolves a SeleccionaCentroViewModel from the service
 * container, binds the page to it, and drives it from UI events. A button click queues a data load
 * on the dispatcher. Leaving the page cancels the view model's token. The layout's Loaded event
 * closes any popup still held by the main page. Each method catches and ignores any exception.
 */
using EvvoVan.Helpers;
using EvvoVan.ViewModels.Produccion;

namespace EvvoVan.Views.Produccion;

public partial class ProduccionPage : ContentPage
{
    SeleccionaCentroViewModel viewModelSeleccionaCentro;
    #region ProduccionPage
    public ProduccionPage()
    {

        try
        {
            InitializeComponent();
            Title = RoutesHelper.PageProduccion.PageTitle;
            // The view model is resolved through the app-wide service provider, so its lifetime is
            // whatever the container registers.
            viewModelSeleccionaCentro = (SeleccionaCentroViewModel?)MauiProgram.Services.GetService(typeof(SeleccionaCentroViewModel));
            BindingContext = viewModelSeleccionaCentro;
            // Passes the negated EsTrabajador setting to the bottom menu.
            menuInferior.Personalizar(!App.miMainPage.SettingsService.EsTrabajador, -1);
        }
        catch (Exception)
        {

        }
    }

    protected override void OnDisappearing()
    {
        try
        {
            // Cancelling signals any work watching the view model's token to stop once the page
            // leaves view.
            if (viewModelSeleccionaCentro.TokenSource != null)
            {
                viewModelSeleccionaCentro.TokenSource.Cancel();
            }
            base.OnDisappearing();
        }
        catch (Exception)
        {

        }
    }

    #endregion

    #region Clics

    private async void btnPartesProduccion_Clicked(object sender, EventArgs e)
    {
        try
        {
            if (viewModelSeleccionaCentro!=null)
            {
                // The load is queued on the UI thread and not awaited, so the handler returns at
                // once.
                Dispatcher.Dispatch(async () => 
                {
                viewModelSeleccionaCentro.CargaDatos(true,false);
                });
            }
        }
        catch (Exception)
        {

        }
    }
    #endregion


    private async void StackLayout_Loaded(object sender, EventArgs e)
    {
        try
        {
            if (App.miMainPage.popup != null)
            {
                await App.miMainPage.popup.CloseAsync();
                // Clearing the reference keeps a later Loaded event from closing the same popup
                // again.
                App.miMainPage.popup = null;
            }
        }
        catch (Exception)
        {

        }
    }



    private void popUpCargando_Closing(object? sender, System.ComponentModel.CancelEventArgs e)
    {
        try
        {
            // Vetoing Closing keeps the loading popup open while the view model reports IsBusy.
            if (viewModelSeleccionaCentro.IsBusy)
            {
                e.Cancel = true;
            }
        }
        catch (Exception)
        {

        }
    }
}
