using System;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Core.Internal {
    /// <summary>
    /// The platform side of the theme manager on plain net10.0: there are no system bars to
    /// colour and no system seed colour, so the bar settings are only kept and the seed never
    /// changes.
    /// </summary>
    class PlatformThemeManager {
        public bool ApplyThemeToSystemBars { get; set; }
        public AppTheme StatusBarForeground { get; set; }
        public Color StatusBarBackground { get; set; }
        public AppTheme NavigationBarForeground { get; set; }
        public Color NavigationBarBackground { get; set; }

        /// <summary>
        /// Without a system colour the default seed is reported.
        /// </summary>
        public Color SystemSeedColor => ThemeManager.GetSeedColor(ThemeSeedColor.Purple);

        public event EventHandler SeedColorChanged {
            add { }
            remove { }
        }

        public void Initialize() {
        }
        public void OnThemeChanged() {
        }
    }
}
