namespace EvvoVan.Helpers
{
    /// <summary>
    /// Keeps the built app's service provider so code created outside dependency injection can
    /// resolve services.
    /// </summary>
    public static class ServiceHelper
    {
        public static IServiceProvider Services { get; private set; }

        public static void Initialize(IServiceProvider serviceProvider)
        {
            Services = serviceProvider;
        }
    }
}
