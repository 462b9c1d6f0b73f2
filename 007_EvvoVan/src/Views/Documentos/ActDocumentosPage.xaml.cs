using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.ViewModels.Documentos;
using DevExpress.Data.Extensions;
using DevExpress.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Handlers;
using System.Collections;

namespace EvvoVan.Views.Documentos;

public partial class ActDocumentosPage : ContentPage
{
    IDictionary<string, object> routeParameters;
    FuncionesGlobales fg;
    public ActDocumentosPage()
	{
        routeParameters = new Dictionary<string, object>();
        fg = new FuncionesGlobales();
        try
        {
            InitializeComponent();
            BindingContext = _viewModel = new ActDocumentosViewModel();
            // MainDisplayInfo.Width is measured in pixels. The popups are given at least that
            // width, converted to device-independent units.
            popUpFiltros.MinimumWidthRequest = DeviceDisplay.Current.MainDisplayInfo.Width / DeviceDisplay.Current.MainDisplayInfo.Density;
            popUpOrden.MinimumWidthRequest = DeviceDisplay.Current.MainDisplayInfo.Width / DeviceDisplay.Current.MainDisplayInfo.Density;
        }
        catch (Exception ex)
        {

        }
	}

    ActDocumentosViewModel _viewModel;
    bool bRecargar;
    protected override void OnAppearing()
    {
        try
        {
            if (bRecargar)
            {
                // Only runs on returns to the page, never on the first show.
                _viewModel.CargaDatos(false);
            }
            else
            {
                // The first appearance only arms the flag, because the initial load is started
                // from btnNuevo_Loaded. Every later appearance, such as returning from a folder or
                // a document, reloads with CargaDatos(false).
                bRecargar = true;
            }
        }
        catch (Exception ex)
        {
        }
        base.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        try
        {

            // Cancelling the view model's token stops any load still running when the user leaves
            // the page, so it does not keep working for a page that is no longer visible.
            if (_viewModel.TokenSource != null)
            {
                _viewModel.TokenSource.Cancel();
            }
            base.OnDisappearing();
        }
        catch (Exception)
        {
        }
    }

    private void btnCancelarFiltros_Clicked(object sender, EventArgs e)
    {
        try
        {
            // Closing the filter popup with this button still applies the filters through
            // AceptarFiltrosCommand.
            popUpFiltros.IsOpen = false;
            _viewModel.AceptarFiltrosCommand.Execute(null);
        }
        catch (Exception)
        {
        }
    }

    private void btnCancelarOrden_Clicked(object sender, EventArgs e)
    {
        try
        {
            popUpOrden.IsOpen = false;
            // A chip text containing "descendente" maps to Rotacion 0. Anything else maps to 180.
            // btnOrdenar_Clicked reads Rotacion back to reselect the chip, so the two methods must
            // stay in step.
            if (filterChipGroupOrden.SelectedChip.Text.ToLower().Contains("descendente"))
            {
                imageOrder.RotateTo(0, 250);
                _viewModel.Rotacion = 0;
            }
            else
            {
                imageOrder.RotateTo(180, 250);
                _viewModel.Rotacion = 180;
            }
            // The arrow image and Rotacion are updated before sorting, so the chosen direction is
            // already stored when the command runs.
            _viewModel.OrdenarCommand.Execute(filterChipGroupOrden.SelectedChip.Text);
        }
        catch (Exception)
        {
        }

    }

    private async void btnCarpeta4_Clicked(object sender, EventArgs e)
    {
        TipoDocumento sel = null;
        try
        {
            // The dictionary is shared across handlers and Add throws on a duplicate key, so it
            // must be cleared before refilling.
            routeParameters.Clear();
            sel = (sender as SimpleButton).CommandParameter as TipoDocumento;
            routeParameters.Add("ID",sel.TipoDocumentoEnAPP);
            routeParameters.Add("CARPETA", sel.Codigo);
            routeParameters.Add("CARPETANOMBRE", sel.Nombre);
            // The current date range and sort settings go with the navigation, so the folder page
            // opens with the same filters and order.
            routeParameters.Add("FECHADESDE", _viewModel.SelectedFechaDesde);
            routeParameters.Add("FECHAHASTA", _viewModel.SelectedFechaHasta);
            routeParameters.Add("ORDENCHIP", _viewModel.SelectedOrderChip);
            routeParameters.Add("ORDENCHIPASCDES", filterChipGroupOrden.SelectedChip.Text);
            // The "_1" suffix selects the folder route variant of this page. The four folder
            // handlers are identical apart from the button that raises them.
            await App.miMainPage.NavigationService.NavigateToAsync($"{RoutesHelper.PageActDocumentos.PageRoute}_1",
                                                routeParameters, true, false);
        }
        catch (Exception)
        {
        }
    }

    private async void btnCarpeta3_Clicked(object sender, EventArgs e)
    {
        TipoDocumento sel = null;
        try
        {
            routeParameters.Clear();
            sel = (sender as SimpleButton).CommandParameter as TipoDocumento;
            routeParameters.Add("ID",sel.TipoDocumentoEnAPP);
            routeParameters.Add("CARPETA", sel.Codigo);
            routeParameters.Add("CARPETANOMBRE", sel.Nombre);
            routeParameters.Add("FECHADESDE", _viewModel.SelectedFechaDesde);
            routeParameters.Add("FECHAHASTA", _viewModel.SelectedFechaHasta);
            routeParameters.Add("ORDENCHIP", _viewModel.SelectedOrderChip);
            routeParameters.Add("ORDENCHIPASCDES", filterChipGroupOrden.SelectedChip.Text);
            await App.miMainPage.NavigationService.NavigateToAsync($"{RoutesHelper.PageActDocumentos.PageRoute}_1",
                                                routeParameters, true, false);
        }
        catch (Exception)
        {
        }
    }

    private async void btnCarpeta2_Clicked(object sender, EventArgs e)
    {
        TipoDocumento sel = null;
        try
        {
            routeParameters.Clear();
            sel = (sender as SimpleButton).CommandParameter as TipoDocumento;
            routeParameters.Add("ID",sel.TipoDocumentoEnAPP);
            routeParameters.Add("CARPETA", sel.Codigo);
            routeParameters.Add("CARPETANOMBRE", sel.Nombre);
            routeParameters.Add("FECHADESDE", _viewModel.SelectedFechaDesde);
            routeParameters.Add("FECHAHASTA", _viewModel.SelectedFechaHasta);
            routeParameters.Add("ORDENCHIP", _viewModel.SelectedOrderChip);
            routeParameters.Add("ORDENCHIPASCDES", filterChipGroupOrden.SelectedChip.Text);
            await App.miMainPage.NavigationService.NavigateToAsync($"{RoutesHelper.PageActDocumentos.PageRoute}_1",
                                                routeParameters, true, false);
        }
        catch (Exception)
        {
        }
    }

    private async void btnCarpeta1_Clicked(object sender, EventArgs e)
    {
        TipoDocumento sel = null;
        try
        {
            routeParameters.Clear();
            sel = (sender as SimpleButton).CommandParameter as TipoDocumento;
            routeParameters.Add("ID",sel.TipoDocumentoEnAPP);
            routeParameters.Add("CARPETA", sel.Codigo);
            routeParameters.Add("CARPETANOMBRE", sel.Nombre);
            routeParameters.Add("FECHADESDE", _viewModel.SelectedFechaDesde);
            routeParameters.Add("FECHAHASTA", _viewModel.SelectedFechaHasta);
            routeParameters.Add("ORDENCHIP", _viewModel.SelectedOrderChip);
            routeParameters.Add("ORDENCHIPASCDES", filterChipGroupOrden.SelectedChip.Text);
            await App.miMainPage.NavigationService.NavigateToAsync($"{RoutesHelper.PageActDocumentos.PageRoute}_1",
                                                routeParameters, true, false);
        }
        catch (Exception)
        {
        }
    }

    private void btnFiltros_Clicked(object sender, EventArgs e)
    {
        try
        {
            popUpFiltros.IsOpen = true;
            popUpOrden.IsOpen = false;
        }
        catch (Exception ex)
        {
        }
    }

    private void btnOrdenar_Clicked(object sender, EventArgs e)
    {
        try
        {
            popUpFiltros.IsOpen = false;
            popUpOrden.IsOpen = true;
            // This block runs only when no sort chip is selected yet, on the IRPF certificate type
            // or the folder view. It picks a default by fixed position, so the indices 1, 0 and 4
            // depend on the chip order declared in XAML.
            if (chipGroupOrden.SelectedIndex == -1 && (_viewModel.sTipoDocumento == "CERTIFICADOIRPF" || _viewModel.EsVisibleCarpetas))
            {
                if (chipGroupOrden.Chips.FirstOrDefault(h => h.Text == "Fecha liquidación") != null)
                    chipGroupOrden.SelectedIndex = 1;
                else if (chipGroupOrden.Chips.FirstOrDefault(h => h.Text == "Fecha") != null)
                    chipGroupOrden.SelectedIndex = 0;
                else if (chipGroupOrden.Chips.FirstOrDefault(h => h.Text == "Nombre") != null)
                    chipGroupOrden.SelectedIndex = 4;
            }
            else
            {
                // FindIndex returns -1 when no chip text matches, which leaves no chip selected.
                chipGroupOrden.SelectedIndex = chipGroupOrden.Chips.FindIndex(h => h.Text == _viewModel.SelectedOrderChip.Text);
                // This reverses the mapping in btnCancelarOrden_Clicked: Rotacion 0 selects index
                // 1, any other value selects index 0.
                if (_viewModel.Rotacion == 0)
                    filterChipGroupOrden.SelectedIndex = 1;
                else
                    filterChipGroupOrden.SelectedIndex = 0;
            }
        }
        catch (Exception)
        {
        }
    }

    private async void btnNuevo_Clicked(object sender, EventArgs e)
    {
        try
        {
            if (_viewModel != null)
            {
                routeParameters.Clear();
                // Only the selected document type is passed on to the new-document page.
                routeParameters.Add("SELECCIONADO", _viewModel.SelectedTipoDocumento);
                await App.miMainPage.NavigationService.NavigateToAsync($"{RoutesHelper.PageActSubDocumentos.PageRoute}",
                                        routeParameters, true, false);
            }
        }
        catch (Exception ex)
        {
        }
    }

    private void btnFechaDesde_Clicked(object sender, EventArgs e)
    {
        try
        {
#if ANDROID
            (dpFechaDesde.Handler as IDatePickerHandler).PlatformView.PerformClick();
#endif
            dpFechaDesde.Focus();
        }
        catch (Exception ex)
        {
        }
    }

    private void btnFechaHasta_Clicked(object sender, EventArgs e)
    {
        try
        {
#if ANDROID
            (dpFechaHasta.Handler as IDatePickerHandler).PlatformView.PerformClick();
#endif
            dpFechaHasta.Focus();
        }
        catch (Exception ex)
        {
        }
    }

    private void btnFecha_Clicked(object sender, EventArgs e)
    {
        try
        {
#if ANDROID
            (dpFecha.Handler as IDatePickerHandler).PlatformView.PerformClick();
#endif
            dpFecha.Focus();
        }
        catch (Exception ex)
        {
        }
    }
    private void SimpleButton_Clicked(object sender, EventArgs e)
    {
        try
        {
            if (_viewModel != null)
            {
                // The button's BindingContext is the Documento of its row. The cast throws if it
                // is anything else.
                _viewModel.AbrirDocumentoCommand.Execute((Documento)((SimpleButton)sender).BindingContext);
            }
        }
        catch (Exception ex)
        {
        }
    }    

    private void btnNuevo_Loaded(object sender, EventArgs e)
    {
        try
        {
            if (_viewModel != null)
            {
                // The load is queued on the dispatcher and then moved to a worker thread with
                // Task.Run, so the Loaded event returns before loading finishes. The task is not
                // awaited.
                Dispatcher.Dispatch(async () =>
                {
                    Task.Run(() =>
                    {
                        // CERTIFICADOIRPF loads with false and every other type with true. This is
                        // the same argument OnAppearing uses on reload.
                        if (_viewModel.sTipoDocumento == "CERTIFICADOIRPF")
                        {
                            _viewModel.CargaDatos(false);
                        }
                        else
                        {
                            _viewModel.CargaDatos(true);
                        }
                    });
                });
            }
        }
        catch (Exception ex)
        {
        }
    }

    private void popUpCargando_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        try
        {
            // While the view model is busy, the loading popup refuses to close, so it stays up
            // until loading ends.
            if (_viewModel != null && _viewModel.IsBusy)
            {
                e.Cancel = true;
            }
        }
        catch (Exception ex)
        {
        }
    }

    private void btnExpandirContraer_Clicked(object sender, EventArgs e)
    {
        try
        {
            // A height of 40 is the collapsed state. -1 lets the frame size itself to its content,
            // and the box view's visibility follows the same state.
            if (frame.HeightRequest == 40)
            {
                frame.HeightRequest = -1;
                boxViewCarpetas.IsVisible = true;
            }
            else
            {
                frame.HeightRequest = 40;
                boxViewCarpetas.IsVisible = false;
            }
            
        }
        catch (Exception ex)
        {
        }
    }
}
