/*
 * Wraps Shell navigation for the app. InitializeAsync chooses the first page according to whether
 * an access token is stored. NavigateToAsync turns a route into a Shell navigation state, skips
 * the request when that page is already on top, and makes primary routes absolute. PopAsync goes
 * back one level.
 */
using EvvoVan.Helpers;
using EvvoVan.Services.Settings;

namespace EvvoVan.Services.Navigation
{
    public class MauiNavigationService : INavigationService
    {
        private readonly ISettingsService _settingsService;

        public MauiNavigationService(ISettingsService settingsService)
        {
            _settingsService = settingsService;
        }

        public Task InitializeAsync()
        {
            string sModulo = "";

            if (!string.IsNullOrEmpty(_settingsService.TokenAcceso))
            {
                // A stored token opens the main page as an absolute route that replaces the
                // navigation stack; it is passed with bSplash true, so NavigateToAsync adds no
                // further prefix.
                sModulo = "///" + RoutesHelper.PageMain.PageRoute;
            }
            else
            {
                sModulo = RoutesHelper.PageSplash.PageRoute ?? "";
            }

            return NavigateToAsync(sModulo, null, false, true);
        }

        public Task NavigateToAsync(string route, IDictionary<string, object> routeParameters = null, bool bSecundary = false, bool bSplash = false)
        {
            try
            {
                var oUltPagina = Shell.Current.Navigation.NavigationStack.LastOrDefault();
                // Takes the text after the last underscore, or the whole route when there is none,
                // in lower case: for a route Page_Home it compares home with the top page's type
                // name.
                string sRoutComparar = route[(route.LastIndexOf('_') + 1)..].ToLower();

                // Navigating to the page already on top does nothing.
                if (oUltPagina != null && sRoutComparar.Equals(oUltPagina.GetType().Name.ToLower()))
                {
                    return Task.CompletedTask;
                }

                //Compruebo si no es secundario para establecerlo como principal.
                if (!bSecundary && !bSplash)
                {
                    // Primary routes get the // prefix so Shell treats them as absolute; secondary
                    // and splash routes are navigated as given.
                    route = "//" + route;
                }

                ShellNavigationState ShellNavigationState = new ShellNavigationState(route);

                return routeParameters != null 
                    ? Shell.Current.GoToAsync(ShellNavigationState, true, routeParameters) 
                    : Shell.Current.GoToAsync(ShellNavigationState, true);
            }
            catch (Exception)
            {
                // Any failure, including an empty route or no current Shell, navigates nowhere
                // instead of throwing.
                return Task.CompletedTask;
            }

        }

        public Task PopAsync()
        {
            return Shell.Current.GoToAsync("..");
        }
    }
}
