using Microsoft.Maui.Hosting;

namespace DevExpress.Maui {
    public static class DevExpressHostingExtensions {
        /// <summary>
        /// The controls' handlers exist only for Android, so plain net10.0 registers none.
        /// </summary>
        public static MauiAppBuilder UseDevExpress(this MauiAppBuilder builder) {
            return builder;
        }
    }
}
