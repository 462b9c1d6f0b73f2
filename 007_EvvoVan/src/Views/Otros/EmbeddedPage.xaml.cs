/*
 * Builds a page whose title, labels and buttons depend on the main page's SettingsService. The
 * constructor sets the title, creates the view model and sets up the bottom menu. Grid_Loaded then
 * fills the view-model flags and labels once the layout loads. Each button handler either opens a
 * fixed address in the browser the platform prefers or, for the two other-module buttons, chooses
 * between in-app navigation and the browser from the configured link. viewModel is created in the
 * constructor and read in Grid_Loaded, and both module handlers reuse the single routeParameters
 * dictionary.
 */
using EvvoVan.Helpers;
using EvvoVan.ViewModels.Otros;

namespace EvvoVan.Views.Otros
{
  public partial class EmbeddedPage : ContentPage
  {
    EmbeddedViewModel viewModel;
    /// <summary>
    /// Both module handlers clear this before adding ID, TITLE and SOURCE, so keys left from an
    /// earlier tap never make Add throw on a duplicate key.
    /// </summary>
    IDictionary<string, object> routeParameters;
    public EmbeddedPage()
    {
      routeParameters = new Dictionary<string, object>();

      try
      {
        InitializeComponent();

        // An exact, case-sensitive match picks a fixed title; any other value, including a
        // differently cased one, uses the route's own title.
        if (App.miMainPage.SettingsService.Particularidades == "ZENVITO")
        {
          Title = "ZENVITO EMPLEO";
        }
        else
        {
          Title = EvvoVan.Helpers.RoutesHelper.PageEmbedded.PageTitle;
        }

        BindingContext = viewModel = new EmbeddedViewModel();
        // The bottom menu gets the inverse of EsTrabajador and -1. If anything above throws, the
        // catch leaves viewModel unset, and Grid_Loaded then fails inside its own catch.
        menuInferior.Personalizar(!App.miMainPage.SettingsService.EsTrabajador, -1);
      }
      catch (Exception ex)
      {
      }
    }

    /// <summary>
    /// Each of the five handlers opens one fixed address in the system-preferred browser; a failed
    /// launch is caught and the page stays as it is.
    /// </summary>
    async void btnZenvito_Clicked(object sender, EventArgs e)
    {
      try
      {
        Uri uri = new Uri("https://portal.example/candidate_dashboard");
        await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
      }
      catch (Exception ex)
      {
      }
    }
    async void btnZenvito2_Clicked(object sender, EventArgs e)
    {
      try
      {
        Uri uri = new Uri("https://portal.example/search_offers/0/");
        await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
      }
      catch (Exception ex)
      {
        
      }
    }
    async void btnZenvito3_Clicked(object sender, EventArgs e)
    {
      try
      {
        Uri uri = new Uri("https://portal.example/candidaturas");
        await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
      }
      catch (Exception ex)
      {
        
      }
    }

    async void btnZenvito4_Clicked(object sender, EventArgs e)
    {
      try
      {
        Uri uri = new Uri("https://portal.example/curriculum");
        await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
      }
      catch (Exception ex)
      {
        
      }
    }
    async void btnZenvito5_Clicked(object sender, EventArgs e)
    {
      try
      {
        Uri uri = new Uri("https://portal.example/my_documents");
        await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
      }
      catch (Exception ex)
      {
        
      }
    }

    /// <summary>
    /// Example: the link "candi/CandiOtrosModulos.aspx?file=Doc.pdf" matches once upper-cased, so
    /// the route gets SOURCE "Doc.pdf". A link that fails the prefix test goes to the browser, and
    /// if it is not an absolute address the Uri constructor throws and the catch absorbs it.
    /// </summary>
    async void btnOtrosModulos1_Clicked(object sender, EventArgs e)
    {
      try
      {
        // The prefix test runs on the upper-cased link; a matching link is sent to the embedded
        // page with its file part in its original casing.
        if (App.miMainPage.SettingsService.LinkOtrosModulos.ToUpper().StartsWith("CANDI/CANDIOTROSMODULOS.ASPX?FILE="))
        {
          routeParameters.Clear();
          routeParameters.Add("ID", "OTROSMODULOS1");
          routeParameters.Add("TITLE", App.miMainPage.SettingsService.NombreOtrosModulos);
          // The value is everything after the first "?FILE=" marker, found ignoring case. The
          // prefix check guarantees the marker exists.
          routeParameters.Add("SOURCE", App.miMainPage.SettingsService.LinkOtrosModulos.Substring(App.miMainPage.SettingsService.LinkOtrosModulos.IndexOf("?FILE=", StringComparison.OrdinalIgnoreCase) + 6));
          await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageActEmbedded.PageRoute, routeParameters, true, false);
        }
        else
        {
          Uri uri = new Uri(App.miMainPage.SettingsService.LinkOtrosModulos);
          await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
        }
      }
      catch (Exception ex)
      {

      }
    }
    /// <summary>
    /// This follows the same flow as the first module handler, but reads the second link and name
    /// and sends ID OTROSMODULOS2.
    /// </summary>
    async void btnOtrosModulos2_Clicked(object sender, EventArgs e)
    {
      try
      {
        if (App.miMainPage.SettingsService.LinkOtrosModulos2.ToUpper().StartsWith("CANDI/CANDIOTROSMODULOS.ASPX?FILE="))
        {
          routeParameters.Clear();
          routeParameters.Add("ID", "OTROSMODULOS2");
          routeParameters.Add("TITLE", App.miMainPage.SettingsService.NombreOtrosModulos2);
          routeParameters.Add("SOURCE", App.miMainPage.SettingsService.LinkOtrosModulos2.Substring(App.miMainPage.SettingsService.LinkOtrosModulos2.IndexOf("?FILE=", StringComparison.OrdinalIgnoreCase) + 6));
          await App.miMainPage.NavigationService.NavigateToAsync(RoutesHelper.PageActEmbedded.PageRoute, routeParameters, true, false);
        }
        else
        {
          Uri uri = new Uri(App.miMainPage.SettingsService.LinkOtrosModulos2);
          await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
        }
      }
      catch (Exception ex)
      {

      }
    }

    /// <summary>
    /// This runs on the grid's Loaded event and depends on the constructor having created
    /// viewModel.
    /// </summary>
    void Grid_Loaded(object sender, EventArgs e)
    {
      try
      {
        // This check ignores case, while the title check in the constructor and the TELSAZO check
        // below compare case-sensitively, so a differently cased setting can show the Zenvito
        // labels under the default title.
        viewModel.EsZenvito = App.miMainPage.SettingsService.Particularidades.ToUpper() == "ZENVITO";

        if (viewModel.EsZenvito)
        {
          lblPaginasWebInteres.Text = "Tu perfil en Zenvito Empleo";
          lblEchaleUnVistazo.Text = "¡Échale un vistazo!";
        }

        // Module names are copied only for this exact setting value; a null, empty or whitespace
        // name leaves its Hay flag false.
        if (App.miMainPage.SettingsService.Particularidades == "TELSAZO")
        {
          viewModel.OtrosModulos1 = App.miMainPage.SettingsService.NombreOtrosModulos;
          viewModel.HayOtrosModulos1 = !string.IsNullOrWhiteSpace(viewModel.OtrosModulos1);

          viewModel.OtrosModulos2 = App.miMainPage.SettingsService.NombreOtrosModulos2;
          viewModel.HayOtrosModulos2 = !string.IsNullOrWhiteSpace(viewModel.OtrosModulos2);
        }

        // A popup still open on the main page is closed without awaiting, and the reference is
        // cleared at once, so a later load finds null and skips this step.
        if (App.miMainPage.popup != null)
        {
          App.miMainPage.popup.CloseAsync();
          App.miMainPage.popup = null;
        }
      }
      catch (Exception ex)
      {
        
      }
    }
  }
}
