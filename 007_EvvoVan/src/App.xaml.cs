/*
 * Sets the shell as the main page, and applies a dark or light theme from the stored dark-mode
 * setting on start. It also keeps a static foreground flag: start and resume set it, and sleep
 * clears it along with the in-chats setting.
 */
using EvvoVan.Services.Settings;

namespace EvvoVan
{
    public partial class App : Microsoft.Maui.Controls.Application
    {
        /// <summary>
        /// The Android activity reads this to reach the shell's settings service and view model
        /// when a notification opens the app.
        /// </summary>
        public static AppShell miMainPage;
        public static bool bEstoyEnForeground { get; set; }

        private ISettingsService SettingsService;

        public App()
        {
            InitializeComponent();

            SettingsService = new SettingsService();

            MainPage = new AppShell();
        }

        protected override void OnStart()
        {
            base.OnStart();

            bEstoyEnForeground = true;

            if (SettingsService != null && SettingsService.ModoOscuro)
            {
                Current.UserAppTheme = AppTheme.Dark;
            }
            else
            {
                Current.UserAppTheme = AppTheme.Light;
            }
        }

        protected override void OnSleep()
        {
            SettingsService.EstaEnChats = false;
            bEstoyEnForeground = false;
        }

        protected override void OnResume()
        {
            bEstoyEnForeground = true;
        }
    }
}
