using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.ViewModels.RegistroHoras;
using DevExpress.Maui.Controls;

namespace EvvoVan.Views.RegistroHoras;

public partial class PresConsultaMarcajesPage : ContentPage
{
    PresConsultaMarcajesViewModel _viewModel;

    public PresConsultaMarcajesPage(PresConsultaMarcajesViewModel viewModel)
	{
		try
		{
            InitializeComponent();
			
            Title = RoutesHelper.PagePresConsultaMarcajes.PageTitle;
            _viewModel = viewModel;
            BindingContext = viewModel;
            popUpFiltros.MinimumWidthRequest = DeviceDisplay.Current.MainDisplayInfo.Width / DeviceDisplay.Current.MainDisplayInfo.Density;
            listMarcajesiOS.IsVisible = false;
            listMarcajesAndroid.IsVisible = true;
        }
        catch (Exception ex)
		{
		}
	}


    private void ComboBoxEdit_SelectionChanged(object sender, EventArgs e)
    {
        try
        {
            // A selection emptied by a load that found no site has no records to load.
            if (_viewModel != null && !_viewModel.IsBusy && _viewModel.SelectedCentroCliente != null)
            {
                bottomSheet.Close();
                Dispatcher.Dispatch(async () =>
                {
                    Task.Run(() => _viewModel.CargaDatos(false));
                });
            }
        }
        catch (Exception ex)
        {
        }
    }

    private void btnCancelar_Clicked(object sender, EventArgs e)
    {
        try
        {
            popUpFiltros.IsOpen = false;
        }
        catch (Exception ex)
        {
        }
    }

    private void btnActualizar_Clicked(object sender, EventArgs e)
    {
        try
        {
            if (_viewModel != null)
            {
                popUpFiltros.IsOpen = false;
                bottomSheet.Close();
                Dispatcher.Dispatch(async () =>
                {
                    Task.Run(() => _viewModel.CargaDatos(true));
                });
                if (_viewModel.FechaDesde.Date != DateTime.Now.AddMonths(-1).Date || _viewModel.FechaHastaLuego.Date != DateTime.Now.Date)
                {
                    tbFiltros.IconImageSource = "filter_on.png";
                    lblFiltro.Text = "Filtro activado: " + _viewModel.FechaDesde.ToString("dd/MM/yyyy") + " - " + _viewModel.FechaHastaLuego.ToString("dd/MM/yyyy");
                }
                else
                {
                    tbFiltros.IconImageSource = "filter_off.png";
                    lblFiltro.Text = "";
                }
            };
        }
        catch (Exception ex)
        {
        }
    }

    private void tbFiltros_Clicked(object sender, EventArgs e)
    {
        try
        {
            if (_viewModel != null && !_viewModel.IsRefreshing)
            {
                popUpFiltros.IsOpen = true;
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
#if __ANDROID__
            ((dpFechaDesde.Handler as Microsoft.Maui.Handlers.IDatePickerHandler).PlatformView as Android.Views.View).PerformClick();
#elif __IOS__
    ((dpFechaDesde.Handler as Microsoft.Maui.Handlers.IDatePickerHandler).PlatformView).BecomeFirstResponder();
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
#if __ANDROID__
            ((dpFechaHasta.Handler as Microsoft.Maui.Handlers.IDatePickerHandler).PlatformView as Android.Views.View).PerformClick();
#elif __IOS__
    ((dpFechaHasta.Handler as Microsoft.Maui.Handlers.IDatePickerHandler).PlatformView).BecomeFirstResponder();
#endif
            dpFechaHasta.Focus();
        }
        catch (Exception ex)
        {
        }
    }

    private void FiltroTapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            if (_viewModel != null && !_viewModel.IsRefreshing)
            {
                popUpFiltros.IsOpen = true;
            }
        }
        catch (Exception ex)
        {
        }
    }

    private void btnMarcajes_Clicked(object sender, EventArgs e)
    {
        try
        {
            MarcajeFecha? item = (MarcajeFecha)((SimpleButton)sender).BindingContext;
            if (item != null)
            {
                lblDia.Text = "Día: " + item.Fecha.ToString("dd/MM/yyyy");
                bottomSheet.HalfExpandedRatio = 0.6;
                bottomSheet.State = BottomSheetState.HalfExpanded;
                listMarcajesDetalle.ItemsSource = item.Marcajes;
            }
        }
        catch (Exception ex)
        {
        }
    }

    private void VerticalStackLayout_Loaded(object sender, EventArgs e)
    {
        try
        {
            if (_viewModel != null)
            { 
                Dispatcher.Dispatch(async () =>
                {
                    Task.Run(() => _viewModel.CargaDatos(true));
                });
            }
            if (App.miMainPage.popup != null)
            {
                _ = App.miMainPage.popup.CloseAsync();
                App.miMainPage.popup = null;
            }
        }
        catch (Exception ex)
        {
        }
    }

    protected override void OnDisappearing()
    {
        try
        {
            if (_viewModel.TokenSource != null)
            {
                _viewModel.TokenSource.Cancel();
            }
            bottomSheet.State = BottomSheetState.FullExpanded;
            base.OnDisappearing();
        }
        catch (Exception ex)
        {
        }
    }
}
