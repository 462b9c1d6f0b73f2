/*
 * Reloads the requests list in the background when the filter popup's toolbar action fires, then
 * sets the filter icon and summary label to show whether the filters differ from their defaults.
 * The defaults are an empty type and state with a date range from one month ago to today.
 */
using EvvoVan.ViewModels.Solicitudes;

namespace EvvoVan.Views.Solicitudes;

public partial class SolicitudesPage : ContentPage
{
    private async void CargarDatosEnSegundoPlano()
    {
        // Runs CargaDatos on a thread-pool task without awaiting it, so this method returns at
        // once.
        _ = Task.Run(() => { viewModel.CargaDatos(); });
    }

    private async void ToolbarItem_Clicked(object sender, EventArgs e)
    {
        try
        {
            if (viewModel is not null)
            {
                this.Dispatcher.Dispatch(async () => {
                    // The reload is started but not awaited, so the icon and label below are set
                    // before the data finishes loading.
                    _ = Task.Run(() => { viewModel.CargaDatos(); });
                });

                // For example, if today is 15/03/2024 and the range is 15/02/2024 to 15/03/2024
                // with empty type and state, the filter counts as off.
                if (viewModel.SelectedTipo.Valor != "" ||
                    viewModel.SelectedEstado.Valor != "" ||
                    viewModel.FechaDesde.Date != DateTime.Now.AddMonths(-1).Date ||
                    viewModel.FechaHasta.Date != DateTime.Now.Date)
                {
                    tbFiltros.IconImageSource = "filter_on.png";
                    // The date range is always shown first, and type and state are appended after
                    // it only when they are set.
                    lblFiltro.Text = "Filtro activado: " + viewModel.FechaDesde.ToString("dd/MM/yyyy") + " - " + viewModel.FechaHasta.ToString("dd/MM/yyyy");

                    if (viewModel.SelectedTipo.Valor != "")
                    {
                        lblFiltro.Text += ", Tipo: " + viewModel.SelectedTipo.Descripcion;
                    }

                    if (viewModel.SelectedEstado.Valor != "")
                    {
                        lblFiltro.Text += ", Estado: " + viewModel.SelectedEstado.Descripcion;
                    }
                }
                else
                {
                    tbFiltros.IconImageSource = "filter_off.png";
                    lblFiltro.Text = "";
                }
            }

            // Closes the popup whether or not a filter is active.
            popUpFiltros.IsOpen = false;
        }
        catch (Exception)
        {
        }
    }
}
