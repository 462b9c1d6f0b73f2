namespace DevExpress.Maui.HtmlEditor.Internal {
    static class HandlersRegistrar {
        /// <summary>
        /// The editor's web view is a MAUI WebView, which MAUI's own WebViewHandler serves on every
        /// platform once UseMauiApp has run, so the part has no handler of its own to add.
        /// </summary>
        public static void Init() {
        }
    }
}
