namespace EvvoVan.Views.RegistroHoras;

using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.ViewModels.RegistroHoras;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.CollectionView;
using DevExpress.Maui.Controls;
using Microsoft.Maui.Handlers;
using Grid = Microsoft.Maui.Controls.Grid;


public partial class PresConsultaPartesPage : ContentPage,IQueryAttributable
{
    private PresConsultaPartesViewModel _viewModel;
    private Parte _parteIncidencia;
    private bool bRecargar;
    private bool bEraLaPrimeraVez;

    public PresConsultaPartesPage(PresConsultaPartesViewModel viewModel)
    {
        try
        {
            InitializeComponent();

            Title = RoutesHelper.PagePresConsultaPartes.PageTitle;
            BindingContext = viewModel;
            _viewModel = viewModel;

#if IOS
            collectionViewiOS.IsVisible = true;
            collectionViewAndroid.IsVisible = false;
#else
            collectionViewiOS.IsVisible = false;
            collectionViewAndroid.IsVisible = true;
#endif
            popUpFiltros.MinimumWidthRequest = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
            popUpIncidencia.MinimumWidthRequest = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
        }
        catch (Exception ex)
        {

        }
    }

    void IQueryAttributable.ApplyQueryAttributes(IDictionary<string, object> query)
    {
        try
        {
            if (App.miMainPage.SettingsService.Particularidades.ToUpper() == "CRIT") 
            {
                if (query != null)
                {
                    _viewModel.Contrato = (ContratoActivo)query.GetValueOrDefault("CONTRATO");
                    cboCenCli.IsVisible = false;
                    cboClientes.IsVisible = false;
                }
            }
        }
        catch (Exception ex)
        {
            
        }
    }

    protected override void OnAppearing()
    {
        try
        {
            if (bRecargar)
            {
                this.Dispatcher.Dispatch(async () =>
                {
                    Task.Run(() =>
                    {
                        return _viewModel.CargaDatos(false);
                    });
                });
            }
            else
            {
                bRecargar = true;
                bEraLaPrimeraVez = true;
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
            if (_viewModel.TokenSource != null) 
            {
                _viewModel.TokenSource.Cancel();
            }
            base.OnDisappearing();            
        }
        catch (Exception ex)
        {            
        }
    }

    private async void Incidencia_Clicked(object sender, EventArgs e)
    {
        try
        {
            Frame b = sender as Frame;
            await b.ScaleTo(1.1, 100);
            await b.ScaleTo(1, 100);
            _parteIncidencia = (Parte)b.BindingContext;
            popUpIncidencia.IsOpen = true;
        }
        catch (Exception ex)
        {            
        }
    }    

    private void btnCancelar2_Clicked(object sender, EventArgs e)
    {
        try
        {
            txtMensaje.Text = "";
            _parteIncidencia = null;
            popUpIncidencia.IsOpen = false;
        }
        catch (Exception ex)
        {            
        }
    }

    private async void btnEnviar_Clicked(object sender, EventArgs e)
    {
        string sRespuesta = "";
        try
        {
            if (_parteIncidencia != null) 
            {    
                if(txtMensaje.Text == null || txtMensaje.Text == "") 
                {
                    await DisplayAlert("¡Atención!", "¡Mensaje obligatorio!", "Ok");
                    return;
                }
                bool bUsaPartesPorConcepto = false;

                if (_viewModel.Contrato != null) 
                {
                    bUsaPartesPorConcepto = _viewModel.Contrato.UsaPartesPorConcepto;
                }

                _viewModel.IsBusy = true;
                sRespuesta = await _viewModel._dataPresencias.PostIncidenciaParte(App.miMainPage.SettingsService.BBDD.ToString(), _parteIncidencia, txtMensaje.Text, bUsaPartesPorConcepto);
                _viewModel.IsBusy = false;
                if (sRespuesta != "OK") 
                {
                    await DisplayAlert("¡Atención!", "¡No se ha podido enviar! " + sRespuesta.Split('-')[1], "Ok");
                }
                else
                {
                    await DisplayAlert("¡Atención!", "¡Incidencia grabada correctamente!", "Ok");                    
                }
                txtMensaje.Text = "";
                popUpIncidencia.IsOpen = false;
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

    private async void btnActualizar_Clicked(object? sender, EventArgs e)
    {
        try
        {
            Task.Run(() =>
            {
                return _viewModel.CargaDatos();
            });
        }
        catch (Exception ex)
        {            
        }
    }

    private void Filtros_Clicked(object? sender, EventArgs e)
    {
        try 
        {
            if (_viewModel != null) 
            {
                popUpFiltros.IsOpen = true;
            }            
        }
        catch (Exception ex) {            
        }
    }

    private void FiltroTapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            if (_viewModel != null)
            {
                popUpFiltros.IsOpen = true;
            }
        }
        catch (Exception ex)
        {
            
        }
    }

    private void btnNuevoParte_Clicked(object sender, EventArgs e)
    {
        try
        {
            _viewModel.NuevoParte();
        }
        catch (Exception ex)
        {            
        }
    }

    private void btnModificarParte_Clicked(object sender, EventArgs e)
    {
        try
        {
            _viewModel.AbrirParte((Models.Parte)((SimpleButton)sender).BindingContext);
        }
        catch (Exception ex)
        {            
        }
    }

    private void lblNuevoParte_Loaded(object sender, EventArgs e)
    {
        try
        {
            if (_viewModel != null && bEraLaPrimeraVez) 
            {
                this.Dispatcher.Dispatch(async () =>
                {
                    Task.Run(() =>
                    {
                        return _viewModel.CargaDatos(true);
                    });
                });
                bEraLaPrimeraVez = false;
            }            
            if(App.miMainPage.popup != null) 
            {
                App.miMainPage.popup.CloseAsync();
                App.miMainPage.popup = null;
            }
        }
        catch (Exception ex)
        {            
        }
    }

    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        try 
        {
            _viewModel.AbrirParte((Models.Parte)((Frame)sender).BindingContext);
        }
        catch (Exception ex) 
        {            
        }
    }

    private void popUpCargando_Closing(object? sender, System.ComponentModel.CancelEventArgs e)
    {
        try 
        {
            if (_viewModel != null)
            {
                if (_viewModel.IsBusy)
                {
                    e.Cancel = true;
                }
            }
        }
        catch (Exception ex) 
        {            
        }
    }
}
