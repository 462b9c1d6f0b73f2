using EvvoVan.Helpers;
using EvvoVan.Models;
using EvvoVan.ViewModels.RegistroHoras;

#if ANDROID
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui.Handlers;
using Android.Views;
#endif

using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace EvvoVan.Views.RegistroHoras;

public partial class PresValidacionPresenciasPage : ContentPage
{
    private PresValidacionPresenciasViewModel viewModel;
    private bool bRecargar;

    public PresValidacionPresenciasPage(PresValidacionPresenciasViewModel presValidacionPresenciasViewModel)
    {
        try
        {
            this.InitializeComponent();
            this.Title = RoutesHelper.PagePresValidacionPresencias.PageTitle;
            this.BindingContext = this.viewModel = presValidacionPresenciasViewModel;
            this.popUpFiltros.MinimumWidthRequest = Microsoft.Maui.Devices.DeviceDisplay.Current.MainDisplayInfo.Width / Microsoft.Maui.Devices.DeviceDisplay.Current.MainDisplayInfo.Density;
            this.collectionViewiOS.IsVisible = false;
            this.collectionViewAndroid.IsVisible = true;
        }
        catch (Exception) { }
    }

    protected override void OnAppearing()
    {
        try
        {
            if (bRecargar)
            {
                Task.Run(() =>
                {
                    viewModel.CargaDatos();
                });
            }
            else bRecargar = true;
        }
        catch (Exception) { }
        base.OnAppearing();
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
        catch (Exception) { }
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
        catch (Exception) { }
    }
    
    #region Eventos de los Botones

    private async void btnActualizar_Clicked(object sender, EventArgs e)
    {
        try
        {
            if (this.viewModel != null)
            {
                this.viewModel.IsBusy = true;
                popUpFiltros.IsOpen = false;
                await Task.Run(() =>
                {
                    viewModel.CargaDatos();
                }).ContinueWith((task) =>
                {
                    viewModel.IsBusy = false;
                });
            }
        }
        catch (Exception) { }
    }

    private void Filtros_Clicked(object sender, EventArgs e)
    {
        try
        {
            if (this.viewModel != null)
            {
                popUpFiltros.IsOpen = true;
            }
        }
        catch (Exception) { }
    }

    private void FiltroTapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            if (this.viewModel != null)
            {
                popUpFiltros.IsOpen = true;
            }
        }
        catch (Exception) { }
    }

    #endregion

    #region Loaded de la lista

    private async void verticalStackLayoutPresencias_Loaded(object sender, EventArgs e)
    {   
        try
        {

#if __ANDROID__ || __IOS__
            this.collectionViewiOS.IsVisible = true;
            this.collectionViewAndroid.IsVisible = false;
#endif
        }
        catch (Exception ex)
        {
        }
    }


    #endregion

    private void popUpCargando_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        try
        {
            if (viewModel != null && viewModel.IsBusy)
            {
                e.Cancel = true;
            }
        }
        catch (Exception) { }
    }

    #region Metodos Auxiliares

    private void SimpleButton_Clicked(object sender, EventArgs e)
    {
        try
        {
            if (this.viewModel != null)
            {
                this.viewModel.AbrirPresenciaCommand.Execute((Presencia)((DevExpress.Maui.Controls.SimpleButton)sender).BindingContext);
            }
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Visualizar todos los fichajes
    /// </summary>
    private void VisualizarTodos_Clicked(object sender, EventArgs e)
    {
        try
        {
            if (this.viewModel != null)
            {                
                this.viewModel.AbrirTodosCommand.Execute(null);
            }
        }
        catch (Exception) { }
    }

    private void ValidarPresencia_Clicked(object sender, EventArgs e)
    {
        try
        {
            if (viewModel.PresenciasMarcadasParaValidar() > 0)
            {
                if (this.viewModel != null)
                {
                    this.viewModel.ValidarSeleccionados.Execute(null);
                }
            }
        }
        catch (Exception) { }
    }

    #endregion
}
