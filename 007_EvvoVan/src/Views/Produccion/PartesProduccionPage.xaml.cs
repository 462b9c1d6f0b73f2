/*
 * Connects a MAUI page to its production view model: it gives the view model two grids, loads data
 * each time the page appears, cancels pending work when it disappears, and forwards worker and
 * close-day taps. Every handler catches and discards exceptions.
 */
using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.ViewModels.Produccion;

namespace EvvoVan.Views.Produccion
{
    public partial class PartesProduccionPage : ContentPage
    {
        private sealed partial class ActionScope
        {
            public ActionScope()
            {
            }
        }

        PartesProduccionViewModel viewModel;

        public PartesProduccionPage(PartesProduccionViewModel viewModel)
        {
            try
            {
                InitializeComponent();
                Title = RoutesHelper.PagePartesProduccion.PageTitle;
                // The field and the binding context hold the same instance, so the handlers act on
                // whatever the XAML binds to.
                BindingContext = this.viewModel = viewModel;
                // The view model builds the concept editors of the selected worker in these grids.
                viewModel.gridPresencias = gridPresencias;
                viewModel.gridAusencias = gridAusencias;
            }
            catch (Exception)
            {
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // The centre arrives through the query before the page appears.
                await viewModel.CargarDatos(true);
            }
            catch (Exception)
            {
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                // The token source may be null before any load; the null-conditional operator then
                // skips cancelling.
                viewModel.TokenSource?.Cancel();
                base.OnDisappearing();
            }
            catch (Exception)
            {
            }
        }

        private async void btnTrabajador_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The tapped button's binding context is its worker item, and it is set as the
                // selection first so that CargaDetalle loads that worker.
                viewModel.SelectedTrabajador = (TrabajadorCuadrante)((DevExpress.Maui.Controls.SimpleButton)sender).BindingContext;
                await viewModel.CargaDetalle();
            }
            catch (Exception)
            {
            }
        }

        private async void btnCerrarDia_Clicked(object sender, EventArgs e)
        {
            try
            {
                await viewModel.CerrarDia();
            }
            catch (Exception)
            {
            }
        }
    }
}
