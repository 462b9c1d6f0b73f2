namespace EvvoVan.Views.Produccion
{
    public partial class PartesProduccionPage : ContentPage
    {
        private sealed partial class ActionScope
        {
            /// <summary>
            /// Public, yet reachable only inside the page, because the class is private.
            /// </summary>
            public ActionScope()
            {
            }
        }
    }
}
