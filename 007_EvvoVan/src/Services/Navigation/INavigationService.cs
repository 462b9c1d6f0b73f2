/*
 * Declares async navigation with three members: InitializeAsync, route-based NavigateToAsync with
 * an optional parameter dictionary and two flags defaulting to false, and PopAsync.
 */
using System.Collections.Generic;

namespace EvvoVan.Services.Navigation
{
    public interface INavigationService
    {
        Task InitializeAsync();

        Task NavigateToAsync(string route, IDictionary<string, object> routeParameters = null, bool bSecundary = false, bool bSplash = false);
        Task PopAsync();
    }
}
