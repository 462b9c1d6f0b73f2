using EvvoVan.Helpers;
using EvvoVan.Models.CustomModels;
using EvvoVan.ViewModels.Notificaciones;
using Microsoft.Maui.Handlers;

namespace EvvoVan.Views.Notificaciones;

public partial class NotificacionesPage : ContentPage
{
    private bool bPaso;
    private SMS miSMS;
    private NotificacionesViewModel _viewModel;
    bool bRecargar;
    public NotificacionesPage()
    {
        try
        {
            InitializeComponent();
            this.Title = RoutesHelper.PageNotificaciones.PageTitle;

            collectionViewiOS.IsVisible = false;
            collectionViewAndroid.IsVisible = true;


            _viewModel = new NotificacionesViewModel();
            this.BindingContext = _viewModel;
            // The filter popup is stretched to at least the display width in device-independent units.
            popUpFiltros.MinimumWidthRequest = DeviceDisplay.Current.MainDisplayInfo.Width / DeviceDisplay.Current.MainDisplayInfo.Density;
        }
        catch (Exception ex)
        {

        }
    }

    protected override void OnAppearing()
    {

        try
        {
            if (_viewModel != null)
            {
                // CargaDatos runs on a thread-pool thread through Task.Run, so the UI thread stays
                // free while the notifications load; OnDisappearing can stop it through
                // TokenSource.
                this.Dispatcher.Dispatch(async () =>
                {
                    await Task.Run(() =>
                    {
                        _viewModel.CargaDatos();
                    });
                });
            }

            // The bottom menu is customised by role, using the inverse of EsTrabajador.
            menuInferior.Personalizar(!App.miMainPage.SettingsService.EsTrabajador);
        }
        catch { }
        base.OnAppearing();
    }

   

    private void Filtros_Clicked(object sender, EventArgs e)
    {
        try
        {
            if (_viewModel != null)
            {
                popUpFiltros.IsOpen = true;
            }
        }
        catch { }
    }


    private void btnConfiguracionNotificaciones_Clicked(object sender, EventArgs e)
    {
        IDictionary<string, object> parameters = new Dictionary<string, object> { };
        try
        {
            // SECUNDARIA tells the settings page it was opened as a secondary page from here.
            parameters.Add("SECUNDARIA", true);
            App.miMainPage.NavigationService.NavigateToAsync(@RoutesHelper.PageConfiguracion.PageRoute, parameters, true, false); 
            
        }
        catch { }
    }

    protected override void OnDisappearing()
    {
        try
        {
            // Leaving the page cancels an in-flight load; the null check covers the case where no
            // load has created a token source yet.
            if (_viewModel.TokenSource != null)
            {
                _viewModel.TokenSource.Cancel();
            }
            base.OnDisappearing();
        }
        catch { }
    }

    private void DXCollectionView_Loaded(object sender, EventArgs e)
    {
        try
        {
            // Cerrar el popup si está mostrado
            if (App.miMainPage.popup != null)
            {
                // CloseAsync is not awaited and the reference is cleared at once, so a later
                // Loaded event does not try to close the same popup again.
                App.miMainPage.popup.CloseAsync();
                App.miMainPage.popup = null;
            }
        }
        catch { }
    }

    private void btnActualizar_Clicked(object sender, EventArgs e)
    {
        try
        {
            // The popup closes before reloading so the list refreshes with the filters just
            // chosen.
            popUpFiltros.IsOpen = false;
            if (_viewModel != null)
            {
                this.Dispatcher.Dispatch(async () =>
                {
                    await Task.Run(() =>
                    {
                        _viewModel.CargaDatos();
                    });
                });

            }
        }
        catch { }
    }

    private void btnCancelar_Clicked(object sender, EventArgs e)
    {
        try
        {
            popUpFiltros.IsOpen = false;
        }
        catch { }
    }

    private void btnFechaDesde_Clicked(object sender, EventArgs e)
    {
        try
        {
#if ANDROID
            ((dpFechaDesde.Handler as IDatePickerHandler).PlatformView as Android.Views.View).PerformClick();
#endif
            dpFechaDesde.Focus();
        }
        catch { }
    }

    private void btnFechaHasta_Clicked(object sender, EventArgs e)
    {
        try
        {
#if ANDROID
            ((dpFechaHasta.Handler as IDatePickerHandler).PlatformView as Android.Views.View).PerformClick();
#endif
            dpFechaHasta.Focus();
        }
        catch { }
    }

    private void cboTipo_SelectionChanged(object sender, EventArgs e)
    {
        try
        {
            if (_viewModel != null)
            {
                // Selecting the second entry of AmbitosDataCollection widens the range to
                // 1999-01-01 through 2999-01-01 and hides the date pickers, so that type is not
                // limited by date.
                if (_viewModel.Tipo == _viewModel.AmbitosDataCollection[1])
                {
                    _viewModel.FechaDesde = new DateTime(1999, 1, 1);
                    _viewModel.FechaHasta= new DateTime(2999, 1, 1);
                    lblFechaDesdeAndroid.IsVisible = false;
                    frameFechaDesdeAndroid.IsVisible = false;
                    lblFechaHastaAndroid.IsVisible = false;
                    frameFechaHastaAndroid.IsVisible = false;
                }
                else
                {
                    // Any other type resets to a window from one month back to one day ahead, so
                    // notifications stamped later today still fall inside FechaHasta.
                    _viewModel.FechaDesde = System.DateTime.Now.AddMonths(-1);
                    _viewModel.FechaHasta = System.DateTime.Now.AddDays(1);
                    lblFechaDesdeAndroid.IsVisible = true;
                    frameFechaDesdeAndroid.IsVisible = true;
                    lblFechaHastaAndroid.IsVisible = true;
                    frameFechaHastaAndroid.IsVisible = true;
                }

            }
        }
        catch { }

    }
}
