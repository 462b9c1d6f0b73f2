/*
 * Applies the filter chosen in the filter popup: it closes the popup, starts a background reload
 * of the view model's data, then sets the toolbar filter icon and a summary label from the view
 * model's current filter values.
 */
using System;
using System.Threading.Tasks;


namespace EvvoVan.Views.RegistroHoras;

public partial class PresConsultaPartesPage : ContentPage, IQueryAttributable
{
    async void aya()
    {
        Task tarea = Task.Run
            (
                async () =>
                {
                    await _viewModel.CargaDatos(false);
                }
            );
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("VSTHRD100", "VSTHRD100:Evitar métodos async void", Justification = "<Pendiente>")]
    async void OnButtonClicked(object sender, EventArgs args)
    {
        try
        {
            popUpFiltros.IsOpen = false;
            if (_viewModel != null)
            {
                // The reload runs on a background task started through the dispatcher and is not
                // awaited, so the icon and label below are set before loading finishes.
                Dispatcher.Dispatch(async () =>
                {
                    Task tarea = Task.Run
                        (
                            async () =>
                            {
                                await _viewModel.CargaDatos(false);
                            }
                        );
                });

                // Filters count as off only when no client or client centre is chosen (Codigo -1),
                // the dates run from one month ago to today, and discrepancy-only is off.
                if (_viewModel.SelectedCliente.Codigo == -1 && _viewModel.SelectedCentroCliente.Codigo == -1 && _viewModel.FechaDesde.Date == DateTime.Now.AddMonths(-1).Date && _viewModel.FechaHasta.Date == DateTime.Now.Date && !_viewModel.SoloDiscrepancias)
                {
                    tbFiltros.IconImageSource = "filter_off.png";
                    lblFiltro.Text = "";
                }
                else
                {
                    tbFiltros.IconImageSource = "filter_on.png";
                    // Each active optional filter is added after the date range, separated by
                    // commas.
                    lblFiltro.Text = "Filtro activado: " + _viewModel.FechaDesde.ToString("dd/MM/yyyy") + " - " + _viewModel.FechaHasta.ToString("dd/MM/yyyy");

                    if (_viewModel.SelectedCliente.Codigo != -1)
                        lblFiltro.Text += ", Cliente: " + _viewModel.SelectedCliente.Nombre;

                    if (_viewModel.SelectedCentroCliente.Codigo != -1)
                        lblFiltro.Text += ", Centro Cliente: " + _viewModel.SelectedCentroCliente.Nombre;

                    if (_viewModel.SoloDiscrepancias)
                        lblFiltro.Text += ", Se muestran solo partes con discrepancias";
                }
            }
        }
        catch (Exception ex)
        {
        }
    }

}
