/*
 * Hosts a center-selection page bound to the injected view model. When the frame loads, it loads
 * data and then closes the app-wide popup. The loading popup cannot close while the view model is
 * busy.
 */
using EvvoVan.Helpers;
using EvvoVan.ViewModels.Produccion;

namespace EvvoVan.Views.Produccion;

public partial class SeleccionaCentroPage : ContentPage
{
	SeleccionaCentroViewModel viewModel;
    public SeleccionaCentroPage(SeleccionaCentroViewModel viewModel)
	{
		try
		{
			InitializeComponent();
			Title = RoutesHelper.PageSeleccionaCentro.PageTitle;
			BindingContext = viewModel;
			this.viewModel = viewModel;
			// The iOS list is always hidden and the Android list always shown, whatever the
			// platform.
			collectionViewiOS.IsVisible = false;
			collectionViewAndroid.IsVisible = true;
		}
		catch (Exception ex)
		{
		}
		
	}

    private async void Frame_Loaded(object sender, EventArgs e)
    {
		try
		{
			if (viewModel != null)
				await viewModel.CargaDatos(false, true);
			// The popup reference is cleared after closing, so a later load does not close it
			// again.
			if (App.miMainPage.popup != null)
			{
				await App.miMainPage.popup.CloseAsync();
				App.miMainPage.popup = null;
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
			// Cancelling here keeps the popup open until IsBusy turns false.
			if (viewModel != null)
				if (viewModel.IsBusy)
					e.Cancel = true;
		}
		catch (Exception ex)
		{
		}
    }
}
