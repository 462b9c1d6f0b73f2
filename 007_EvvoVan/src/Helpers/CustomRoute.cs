namespace EvvoVan.Helpers
{
    /// <summary>
    /// One entry of RoutesHelper's table: the page type, the Shell route it is registered under,
    /// and the icon and title the menus show for it.
    /// </summary>
    public class CustomRoute
    {
        public Type PageType { get; set; }
        public string PageRoute { get; set; }
        public string PageIcon { get; set; }
        public string PageTitle { get; set; }
    }
}
