using EvvoVan.Helpers;
using EvvoVan.Models.CustomModels;
using EvvoVan.ViewModels.Ofertas;
using Plugin.LocalNotification;

namespace EvvoVan.Views.Ofertas;

/// <summary>
/// Job offers of the last day, week or month (the month by default), filtered by post, province
/// and town; an offer opens in a popup where the candidate signs up for it or withdraws. A guest
/// who tries to sign up is sent to the welcome page.
/// </summary>
public partial class OfertasEmpleoPage : ContentPage
{
    CardDataViewModel viewModel;

    public OfertasEmpleoPage(CardDataViewModel viewModel)
    {
        InitializeComponent();
        Title = RoutesHelper.PageOfertas.PageTitle;
        BindingContext = this.viewModel = viewModel;

        cboPeriodo.ItemsSource = new List<string> { "Hoy", "Semana", "Mes" };
        cboPeriodo.SelectedIndex = 2;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await viewModel.CargaDatos();
    }

    private void btnFiltros_Clicked(object sender, EventArgs e)
    {
        popUpFiltros.IsOpen = true;
    }

    private void btnCancelarFiltros_Clicked(object sender, EventArgs e)
    {
        popUpFiltros.IsOpen = false;
    }

    /// <summary>
    /// The period and "Mis ofertas" change what the server is asked for, so the offers are loaded
    /// again; the load applies the post, province and town filters at its end.
    /// </summary>
    private async void btnActualizarFiltros_Clicked(object sender, EventArgs e)
    {
        popUpFiltros.IsOpen = false;
        viewModel.Hoy = cboPeriodo.SelectedIndex == 0;
        viewModel.Semana = cboPeriodo.SelectedIndex == 1;
        viewModel.Mes = cboPeriodo.SelectedIndex == 2;
        viewModel.MisOfertas = chkMisOfertas.IsChecked == true;
        await viewModel.CargaDatos();
    }

    /// <summary>
    /// Tapping an offer opens it; the selection is cleared so the same offer can be tapped again.
    /// </summary>
    private void CollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (e.CurrentSelection.FirstOrDefault() is not CardDataModel oferta)
            return;
        ((CollectionView)sender).SelectedItem = null;
        viewModel.SelectedOferta = oferta;
        ActualizarBoton();
        popUpOferta.IsOpen = true;
    }

    /// <summary>
    /// Signs up for the open offer, or withdraws from it when already signed up. A withdrawal
    /// takes the offer out of the list, so the popup closes.
    /// </summary>
    private async void btnInscripcion_Clicked(object sender, EventArgs e)
    {
        viewModel.BtnEnabled = false;
        if (viewModel.SelectedOferta.EstaApuntado)
        {
            if (await viewModel.Desinscribirse())
                popUpOferta.IsOpen = false;
        }
        else if (await viewModel.Inscribirse() && string.IsNullOrWhiteSpace(App.miMainPage.SettingsService.TokenAcceso))
        {
            popUpOferta.IsOpen = false;
        }
        ActualizarBoton();
    }

    private void btnVolver_Clicked(object sender, EventArgs e)
    {
        popUpOferta.IsOpen = false;
    }

    private void ActualizarBoton()
    {
        viewModel.BtnTexto = viewModel.SelectedOferta.EstaApuntado ? "Desinscribirse" : "Inscribirse";
        viewModel.BtnEnabled = true;
    }
}
