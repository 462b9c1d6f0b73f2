using System;
using System.Linq;
using DevExpress.Maui.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Hosting;

namespace DevExpress.Maui {
    public static class DevExpressHostingExtensions {
        /// <summary>
        /// The controls' handlers exist only for Android, so plain net10.0 registers none. The
        /// theme manager needs an Application, which exists only once the host resolves it, so the
        /// application's registration is wrapped to initialise the theme right after the
        /// Application is built. Call it after UseMauiApp.
        /// </summary>
        public static MauiAppBuilder UseDevExpress(this MauiAppBuilder builder) {
            ServiceDescriptor app = builder.Services.LastOrDefault(x => x.ServiceType == typeof(IApplication));
            if(app == null || app.ImplementationInstance != null) {
                ThemeManager.EnsureInitialized();
                return builder;
            }
            builder.Services.Remove(app);
            builder.Services.Add(new ServiceDescriptor(typeof(IApplication), services => {
                object application = app.ImplementationFactory != null
                    ? app.ImplementationFactory(services)
                    : ActivatorUtilities.CreateInstance(services, app.ImplementationType);
                ThemeManager.EnsureInitialized();
                return application;
            }, app.Lifetime));
            return builder;
        }
    }
}
