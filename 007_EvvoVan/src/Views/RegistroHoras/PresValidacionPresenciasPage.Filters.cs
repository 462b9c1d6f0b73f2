/*
 * Both handlers start the view model's data reload on a thread-pool task. The filter OK handler
 * then shows whether the filter differs from its defaults. Pull-to-refresh closes any popup held
 * by the main page.
 */
using EvvoVan.ViewModels.RegistroHoras;

namespace EvvoVan.Views.RegistroHoras;

public partial class PresValidacionPresenciasPage : ContentPage
{
	private async void btnOkFiltros_Clicked(object sender, EventArgs e)
	{
		try
		{
			if (viewModel != null)
			{
				var data = Task.Run(() =>
				{
					viewModel.CargaDatos();

				});
				// Defaults are pending-only and 1/1/1990 to today. Any difference turns the icon
				// on, e.g. from-date 1/1/2024 gives "Filtro activado: 01/01/2024 - " plus today.
				if (viewModel.MostrarPendientes == false || viewModel.FechaDesde.Date != new DateTime(1990, 1, 1).Date || viewModel.FechaHasta.Date != DateTime.Now.Date)
				{
					this.tbFiltros.IconImageSource = "filter_on.png";
					this.lblFiltro.Text = "Filtro activado: " + viewModel.FechaDesde.ToString("dd/MM/yyyy") + " - " + viewModel.FechaHasta.ToString("dd/MM/yyyy");
					if (viewModel.MostrarPendientes == false)
						this.lblFiltro.Text = this.lblFiltro.Text + ", Estado: Todos";
				}
				else
				{
					this.tbFiltros.IconImageSource = "filter_off.png";
					this.lblFiltro.Text = "";
				}

			}
			this.popUpFiltros.IsOpen = false;
		}
		catch (Exception)
		{
		}

	}

	private async void LstCabecera_Refreshing(object sender, EventArgs e)
	{
		try
		{
			if (viewModel != null)
			{
				var data = Task.Run(() =>
				{
					viewModel.CargaDatos();
				});
			}

			if (App.miMainPage.popup != null)
			{
				App.miMainPage.popup.CloseAsync();
				// Cleared so the null check above skips closing on the next refresh.
				App.miMainPage.popup = null;
			}
		}
		catch (Exception)
		{
		}

	}
}
