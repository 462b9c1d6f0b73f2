/*
 * Binds the injected view model, shows only the Android list, loads data once when a label first
 * loads, and keeps the loading popup open while the view model is busy.
 */
using System.ComponentModel;
using EvvoVan.ViewModels.Otros;

namespace EvvoVan.Views.Otros;

public partial class SeleccionaContratoPage : ContentPage, IQueryAttributable
{
	#region VARIABLES
	SeleccionaContratoViewModel viewModel;
	/// <summary>
	/// Set after the first Loaded event so later ones skip CargaDatos.
	/// </summary>
	bool bYaHePasado = false;
	#endregion
	public SeleccionaContratoPage(SeleccionaContratoViewModel viewModel)
	{
		try
		{
			InitializeComponent();

			BindingContext = viewModel;
			this.viewModel = viewModel;

			// Runs on every platform, not only Android.
			collectionViewiOS.IsVisible = false;
			collectionViewAndroid.IsVisible = true;
		}
		catch (Exception ex)
		{
		}
	}
	private void popUpCargando_Closing(object sender, CancelEventArgs e)
	{
		try
		{
			if (viewModel != null && viewModel.IsBusy)
			{
				// Cancelling keeps the popup open until loading finishes.
				e.Cancel = true;
			}
		}
		catch (Exception ex)
		{
		}
	}
	private async void Label_Loaded(object sender, EventArgs e)
	{
		try
		{
			if (viewModel != null && bYaHePasado == false)
			{
				await viewModel.CargaDatos();
			}
			bYaHePasado = true;
		}
		catch (Exception ex)
		{
		}
	}
}
