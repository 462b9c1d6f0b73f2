using Microsoft.Extensions.Logging;
using System.Reflection;
using CommunityToolkit.Maui;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using EvvoVan.Helpers;
using Controls.UserDialogs.Maui;
using System.Globalization;
using SkiaSharp.Views.Maui.Controls.Hosting;
using EvvoVan.Services.Firebase;
using Microsoft.Maui.LifecycleEvents;
using Shiny;
using System.Threading;
using DevExpress.Maui;

#if ANDROID
using Android.OS;
#endif

namespace EvvoVan
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder()
                .UseMauiApp<App>()
                .UseDevExpress()
                .UseSkiaSharp()
                .ConfigureFonts(fonts =>
                {
                    fonts.AddFont("Roboto-Light.ttf", "RobotoLight");
                    fonts.AddFont("Roboto-Regular.ttf", "RobotoRegular");
                    fonts.AddFont("Roboto-Bold.ttf", "RobotoBold");
                    fonts.AddFont("sans-serif-medium.ttf", "sans-serif-medium");
                })
                .UseUserDialogs(() =>
                {
                    AlertConfig.DefaultBackgroundColor = Colors.White;
                    AlertConfig.DefaultMessageFontFamily = "Roboto-Regular.ttf";
                    ToastConfig.DefaultCornerRadius = 5;
                })
                .UseMauiCommunityToolkit()
                .ConfigureMauiHandlers(handlers =>
                {
                });

            var assembly = Assembly.GetExecutingAssembly();
            IConfigurationRoot config = null;

            #if ANDROID
            using (var stream = assembly.GetManifestResourceStream("EvvoVan.Resources.Raw.appsettings_android.json"))
            #else
            using (var stream = assembly.GetManifestResourceStream("EvvoVan.Resources.Raw.appsettings_android.json"))
            #endif
            {
                config = new ConfigurationBuilder()
                        .AddJsonStream(stream)
                        .Build();
                builder.Configuration.AddConfiguration(config);
                CultureInfo culturaEs = CultureInfo.GetCultureInfo("es-ES");
                Thread.CurrentThread.CurrentCulture = culturaEs;
                Thread.CurrentThread.CurrentUICulture = culturaEs;
                CultureInfo.DefaultThreadCurrentCulture = culturaEs;
                CultureInfo.DefaultThreadCurrentUICulture = culturaEs;

                AllowMultiLineTruncation();
                AllowNoBorder();
                UseAppDone(builder);
                RoutesHelper.RegistrarRutas(builder);

#if DEBUG
                builder.Logging.AddDebug();
#endif

                builder.UseShiny();

                builder.Services.AddPushFirebaseMessaging<MyPushDelegate>();

                var app = builder.Build();
                ServiceHelper.Initialize(app.Services);
                Services = app.Services;
                return app;
            }
        }
        private static MauiAppBuilder RegisterFirebaseServices(this MauiAppBuilder builder)
        {
            builder.ConfigureLifecycleEvents(events => {
            });
            return builder;
        }

        public static IServiceProvider Services { get; private set; }

        public static void AllowMultiLineTruncation()
        {
#if ANDROID
            Microsoft.Maui.Handlers.LabelHandler.Mapper.AppendToMapping("LineBreakMode", (handler, label) =>
            {
                var control = handler.PlatformView;
                if (label is Microsoft.Maui.Controls.Label view && control.Ellipsize == Android.Text.TextUtils.TruncateAt.End)
                {
                    control.SetMaxLines(view.MaxLines);
                }
            });

            Microsoft.Maui.Handlers.LabelHandler.Mapper.AppendToMapping("MaxLines", (handler, label) =>
            {
                var control = handler.PlatformView;
                if (label is Microsoft.Maui.Controls.Label view && control.Ellipsize == Android.Text.TextUtils.TruncateAt.End)
                {
                    control.SetMaxLines(view.MaxLines);
                }
            });
#endif
        }

        public static void AllowNoBorder()
        {
            Microsoft.Maui.Handlers.DatePickerHandler.Mapper.AppendToMapping("Borderless", (handler, view) =>
            {
            });
        }

        public static MauiAppBuilder UseAppDone(this MauiAppBuilder builder)
        {
            builder.UseMauiApp<App>().ConfigureMauiHandlers(handlers =>
            {
            });
            return builder;
        }
    }
}
