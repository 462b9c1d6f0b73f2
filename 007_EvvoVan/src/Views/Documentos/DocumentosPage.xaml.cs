/*
 * Shows a page of document categories whose buttons open the same documents route, each passing a
 * different category code under the "ID" key in one shared parameter dictionary. When the layout
 * loads, the view model's visibility flags may be recomputed from the settings service, and any
 * popup stored on the main page is closed. Every handler swallows all exceptions, so failures
 * leave the page unchanged.
 */
using EvvoVan.Helpers;
using EvvoVan.ViewModels.Documentos;

namespace EvvoVan.Views.Documentos;

public partial class DocumentosPage : ContentPage
{
    /// <summary>
    /// Reused by all four button handlers; each clears it before adding "ID", so Add never meets a
    /// duplicate key and only one category code travels per navigation.
    /// </summary>
    IDictionary<string, object> routeParameters;
    DocumentosViewModel viewModel = null;

    public DocumentosPage()
    {
        this.routeParameters = new Dictionary<string, object>();
        try {
            this.InitializeComponent();
            // The instance is also kept in viewModel so the Loaded handler can write its flags
            // after construction.
            BindingContext = viewModel = new();
            menuInferior.Personalizar(!App.miMainPage.SettingsService.EsTrabajador, -1);
        }
        catch (Exception) {}
    }

    async void btnDocPersonal_Clicked(System.Object sender, System.EventArgs e)
    {
        try {
            // Clearing first is required because the dictionary outlives each click; without it a
            // second tap would throw on the duplicate "ID" key and the exception would be silently
            // swallowed.
            routeParameters.Clear();
            routeParameters.Add("ID", "DOCPERSONAL");
            await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageActDocumentos.PageRoute, routeParameters, true);
        }
        catch (Exception) {}
    }

    async void btnDocEmpresa_Clicked(System.Object sender, System.EventArgs e)
    {
        try {
            routeParameters.Clear();
            routeParameters.Add("ID", "DOCEMPRESA");
            await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageActDocumentos.PageRoute, routeParameters, true);
        }
        catch (Exception) {}
    }

    async void btnCertificadoIRPF_Clicked(System.Object sender, System.EventArgs e)
    {
        try {
            routeParameters.Clear();
            routeParameters.Add("ID", "CERTIFICADOIRPF");
            await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageActDocumentos.PageRoute, routeParameters, true);
        }
        catch (Exception) {}
    }

    async void btnNominas_Clicked(System.Object sender, System.EventArgs e)
    {
        try {
            routeParameters.Clear();
            routeParameters.Add("ID", "NOMINAS");
            await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageActDocumentos.PageRoute, routeParameters, true);
        }
        catch (Exception) {}
    }

    private void VerticalStackLayout_Loaded(object sender, EventArgs e)
    {
        try {
            // Flags are rewritten only for this exact, case-sensitive value; otherwise the view
            // model keeps its existing values. Example: HayDocumentos true,
            // HayDocumentosTrabajador true, OcultarNominas true gives HayNominas false while
            // HayCertificado and HayEmpresaDocs stay true.
            if (App.miMainPage.SettingsService.Particularidades == "NOAWORK") {
                viewModel.HayNominas = (App.miMainPage.SettingsService.HayDocumentos && App.miMainPage.SettingsService.HayDocumentosTrabajador && !App.miMainPage.SettingsService.OcultarNominas);
                viewModel.HayCertificado = (App.miMainPage.SettingsService.HayDocumentos && App.miMainPage.SettingsService.HayDocumentosTrabajador && !App.miMainPage.SettingsService.OcultarCertificado);
                viewModel.HayEmpresaDocs = (App.miMainPage.SettingsService.HayDocumentos && App.miMainPage.SettingsService.HayDocumentosTrabajador);
                viewModel.HayMisDocs = (App.miMainPage.SettingsService.HayDocumentos && App.miMainPage.SettingsService.HayDocumentosTrabajador) || (App.miMainPage.SettingsService.Particularidades.ToUpper() == "HAYS");
            }
            if (App.miMainPage.popup != null) {
                App.miMainPage.popup.CloseAsync();
                // Clearing the reference means a later load of this layout does not try to close
                // the same popup again.
                App.miMainPage.popup = null;
            }
        }
        catch (Exception) {}
    }
}
