/*
 * Hosts the MAUI app as a single, portrait-only Android activity. On creation it copies
 * push-notification extras from the launch intent into the shell's settings service. Those extras
 * are database, company, candidate and conversation codes, and they are flagged as pending. Any
 * exception during creation or extras handling is caught and ignored.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;

namespace EvvoVan
{
    /// <summary>
    /// SingleTask keeps one instance, and the listed configuration changes are handled in place
    /// rather than recreating the activity.
    /// </summary>
    [Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTask, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density, ScreenOrientation = ScreenOrientation.Portrait)]
    [IntentFilter(new[] { "SHINY_PUSH_NOTIFICATION_CLICK" }, Categories = new[] { "android.intent.category.DEFAULT" })]
    public class MainActivity : MauiAppCompatActivity
    {
        protected override void OnCreate(Bundle? savedInstanceState)
        {
            try
            {
                // Resize makes the window shrink when the soft keyboard opens; it is set before
                // base.OnCreate runs.
                Microsoft.Maui.Controls.Application.Current.On<Microsoft.Maui.Controls.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);
                base.OnCreate(savedInstanceState);

                GestionaNotificacion(this.Intent);
            }
            catch (Exception)
            {
            }
        }

        // Later intents go only to the base class, and their extras are not copied into settings.
        protected override void OnNewIntent(Intent? intent)
        {
            base.OnNewIntent(intent);
        }

        protected void GestionaNotificacion(Intent intent)
        {
            try
            {
                // Extras are stored only while a session is active. Each key is copied only when
                // present, so a missing key leaves the earlier stored value in place.
                if (intent?.Extras != null && App.miMainPage.SettingsService.SessionActiva)
                {
                    if (intent.GetStringExtra("baseDatos") != null)
                    {
                        App.miMainPage.SettingsService.BaseDatosNotificacion = intent.GetStringExtra("baseDatos");
                    }

                    if (intent.GetStringExtra("empresa") != null)
                    {
                        App.miMainPage.SettingsService.EmpresaNotificacion = intent.GetStringExtra("empresa");
                    }

                    if (intent.GetStringExtra("codCandidato") != null)
                    {
                        App.miMainPage.SettingsService.CandidatoNotificacion = intent.GetStringExtra("codCandidato");
                    }

                    // If both codes arrive, only codigomultiple is stored.
                    if (intent.GetStringExtra("codigomultiple") != null)
                    {
                        App.miMainPage.SettingsService.CodigoMultipleNotificacion = intent.GetStringExtra("codigomultiple");
                    }
                    else if (intent.GetStringExtra("codigoconversacion") != null)
                    {
                        App.miMainPage.SettingsService.CodigoConversacionNotificacion = intent.GetStringExtra("codigoconversacion");
                    }

                    App.miMainPage.SettingsService.AbrirPorNotificacion = true;
                    App.miMainPage.SettingsService.HayNotificacionesPendientes = true;

                    // The view model may not exist yet, so its flag is set only when it does; the
                    // settings flag is set either way.
                    if (App.miMainPage.MainPageViewModel != null)
                    {
                        App.miMainPage.MainPageViewModel.HayNotificacionesPendientes = true;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
