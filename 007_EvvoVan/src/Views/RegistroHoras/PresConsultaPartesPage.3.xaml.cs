/*
 * Code-behind for a parts query page: the constructor prepares the view model, stores the global
 * current date as the query date and selects the current month. Each tap handler forwards to the
 * view model only when Conectividad() is true and the view model is enabled and not busy.
 */
using EvvoVan.ViewModels.RegistroHoras;
using System.Runtime.InteropServices.JavaScript;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace EvvoVan.Views.RegistroHoras;

#pragma warning disable IL2026
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PresConsultaPartesPage : ContentPage, IQueryAttributable
{
    #region constructor 

    public PresConsultaPartesPage()
	{
	    InitializeComponent();
        ViewModel.Inicializar();
        EventRefresco();
        cmbAño.SelectedItem = DateTime.Now.Year;
        cmbMes.SelectedItem = DateTime.Now.Month;
    }

    #endregion

    #region propertys
    /// <summary>
    /// Cast with as, so this is null whenever BindingContext is not a PresConsultaPartesPageVM.
    /// </summary>
    protected PresConsultaPartesPageVM ViewModel => BindingContext as PresConsultaPartesPageVM;

    #endregion

    #region methods

    private void MyCurrentDataRefresh(object sender, EventArgs e)
    {
        // Solo se recibe el evento cuando cambia!
        int mes = DateTime.Now.Month;
        Controles.Mes mesActual = null;
        // Looks for the month item whose Valor equals the current month. If that item is already
        // Seleccionado, or no item matches, mesActual stays null and nothing changes.
        foreach (Controles.Mes mesComp in (List<Controles.Mes>)cmbMes.ItemsSource)
        {
            if (mesComp.Valor == mes)
                if (!mesComp.Seleccionado)
                {
                    mesActual = mesComp;
                    break;
                }
                else
                    break;
        }
        if (mesActual is not null)
        {
            // Keeps the combo and the view model's date on the same month; in March both become 3.
            cmbMes.SelectedItem = mesActual;
            ViewModel.Fecha.Mes = (int)mesActual.Valor;
        }

    }

    /// <summary>
    /// Called from the constructor without awaiting, so the query date is set at once and the month
    /// sync is dispatched to the main thread.
    /// </summary>
    async void EventRefresco()
    {
        ViewModel.FechaConsulta = AppWebPeldeZaMaui.AppGlobal.FechaActual;
        await Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(() => MyCurrentDataRefresh(null, null));
    }

    #endregion


    public void BuscarPartesClicked(object sender, TappedEventArgs e)
    {
        // Conectividad() is evaluated first, so it runs on every tap even while the view model is
        // busy.
        if (ViewModel.Conectividad())
            if (ViewModel.IsEnabled && !ViewModel.IsBusy)
                ViewModel.BuscarPartesClicked(sender, e);

    }

    public void ExportarPartesClicked(object sender, TappedEventArgs e)
    {
        if (ViewModel.Conectividad())
            if (ViewModel.IsEnabled && !ViewModel.IsBusy)
                ViewModel.ExportarPartesClicked(sender, e);
    }

    public void EliminarGeneracionClicked(object sender, TappedEventArgs e)
    {
        if (ViewModel.Conectividad())
            if (ViewModel.IsEnabled && !ViewModel.IsBusy)
                ViewModel.EliminarGeneracionClicked(sender, e);
    }

    /// <summary>
    /// Forwards to VerDetalleClicked, not a method matching this handler's name.
    /// </summary>
    public void ConsultarParteClicked(object sender, TappedEventArgs e)
    {
        if (ViewModel.Conectividad())
            if (ViewModel.IsEnabled && !ViewModel.IsBusy)
                ViewModel.VerDetalleClicked(sender, e);
    }

    public void DuplicarParteClicked(object sender, TappedEventArgs e)
    {
        if (ViewModel.Conectividad())
            if (ViewModel.IsEnabled && !ViewModel.IsBusy)
                ViewModel.DuplicarParteClicked(sender, e);
    }

#pragma warning restore IL2026
}
