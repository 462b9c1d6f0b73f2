/*
 * Shows a page that edits curriculum data through the injected view model, loading it once the
 * save button appears, with a loading popup during the load and an error popup if loading throws.
 */
using EvvoVan.Helpers;
using EvvoVan.Services;
using EvvoVan.ViewModels.MisDatos;

namespace EvvoVan.Views.Datos;

public partial class ActCurriculumPage : ContentPage
{
    ActCurriculumViewModel ViewModel;
    public ActCurriculumPage(ActCurriculumViewModel viewModel)
    {
        try
        {
            InitializeComponent();
            Title = RoutesHelper.PageActCurriculum.PageTitle;
            // The field and the binding context hold the same instance, so the handlers act on the
            // bound view model.
            BindingContext = ViewModel = viewModel;
        }
        catch (Exception ex)
        {

        }
    }

    private async void btnGuardar_Loaded(object sender, EventArgs e)
    {
        try
        {
            // Loading waits 500 ms after the button loads; the loading popup closes whether
            // CargaDatos succeeds or throws.
            await Task.Delay(500);
            await ViewModel.CargaDatos();
            popUpCargando.IsOpen = false;
        }
        catch (Exception ex)
        {
            popUpCargando.IsOpen = false;
            popUpError.IsOpen = true;
        }
    }

    private void Button_Clicked(object sender, EventArgs e)
    {
        try
        {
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

    private void popUpCargando_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        try
        {
            if (ViewModel != null && ViewModel.IsBusy)
            {
                // Cancelling keeps the loading popup open while the view model reports busy.
                e.Cancel = true;
                return;
            }
        }
        catch (Exception ex)
        {}
    }
}
