using System;

namespace DevExpress.Maui.Core.Internal {
    /// <summary>
    /// Connects a view to the theme manager. The subscription is weak, so it does not keep the
    /// view alive.
    /// </summary>
    public class DXThemeConnector {
        readonly DXViewBase owner;

        public DXThemeConnector(DXViewBase owner) {
            this.owner = owner;
            ThemeManager.ThemeChangedWeakEvent += OnThemeChanged;
        }

        public Theme ActualTheme => ThemeManager.Theme;

        void OnThemeChanged(object sender, EventArgs e) {
            owner.RaiseThemeChanged();
        }
    }
}
