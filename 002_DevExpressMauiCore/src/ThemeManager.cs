/*
 * Holds process-wide theme state. It keeps a user-chosen theme and a theme derived from the
 * platform seed color, exposes whichever one UseAndroidSystemColor selects, and forwards
 * system-bar settings to PlatformThemeManager. A change to the theme, to that flag, to the
 * application's requested theme, or to the platform seed color while the flag is on goes through
 * RaiseThemeChanged. RaiseThemeChanged notifies the platform manager first, then the ThemeChanged
 * subscribers, then the weak subscribers. EnsureInitialized attaches the application and
 * seed-color handlers, so those two sources are observed only after it has run with an Application
 * present.
 */
#nullable enable

using System;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Core {
    public static class ThemeManager {
        internal static PlatformThemeManager PlatformThemeManager { get; } = new PlatformThemeManager();

        /// <summary>
        /// Both themes start from the Purple seed, so Theme is usable before initialization;
        /// systemTheme is replaced whenever the platform reports a new seed.
        /// </summary>
        static Theme userTheme = new Theme(ThemeSeedColor.Purple);
        static Theme systemTheme = new Theme(ThemeSeedColor.Purple);
        static WeakEvent<EventHandler, EventArgs> themeChangedWeakEvent = new WeakEvent<EventHandler, EventArgs>(100);
        static bool useAndroidSystemColor;
        static bool isInitialized;

        public static bool IsLightTheme { 
            get {
                // Requires Application.Current to be set, because the null-forgiving operator
                // performs no check; any requested theme other than AppTheme.Light, including
                // Unspecified, counts as dark.
                return Application.Current!.RequestedTheme == AppTheme.Light;
            }
        }

        public static bool UseAndroidSystemColor {
            get => useAndroidSystemColor;
            set {
                // Assigning the current value returns early, so subscribers are never notified of
                // a non-change.
                if(useAndroidSystemColor == value) return;
                useAndroidSystemColor = value;
                RaiseThemeChanged();
            }
        }

        public static Theme Theme {
            get {
                if(!UseAndroidSystemColor) return userTheme;
                return systemTheme;
            }
            set {
                // The user theme cannot be replaced while the system theme is selected;
                // UseAndroidSystemColor must be turned off first.
                if(useAndroidSystemColor) throw new InvalidOperationException("Cannot set the Theme property when the UseAndroidSystemColor property is 'true'.");
                userTheme = value;
                RaiseThemeChanged();
            }
        } 

        /// <summary>
        /// These properties only forward to PlatformThemeManager; setting them raises no
        /// ThemeChanged.
        /// </summary>
        public static bool ApplyThemeToSystemBars {
            get {
                return PlatformThemeManager.ApplyThemeToSystemBars;
            }
            set {
                PlatformThemeManager.ApplyThemeToSystemBars = value;
            }
        }

        public static AppTheme StatusBarForeground {
            get {
                return PlatformThemeManager.StatusBarForeground;
            }
            set {
                PlatformThemeManager.StatusBarForeground = value;
            }
        }

        public static Color AndroidStatusBarBackground {
            get {
                return PlatformThemeManager.StatusBarBackground;
            }
            set {
                PlatformThemeManager.StatusBarBackground = value;
            }
        }

        public static AppTheme AndroidNavigationBarForeground {
            get {
                return PlatformThemeManager.NavigationBarForeground;
            }
            set {
                PlatformThemeManager.NavigationBarForeground = value;
            }
        }

        public static Color AndroidNavigationBarBackground {
            get {
                return PlatformThemeManager.NavigationBarBackground;
            }
            set {
                PlatformThemeManager.NavigationBarBackground = value;
            }
        }

        public static Color GetSeedColor(ThemeSeedColor seedColor) {
            // The enum value is read as a packed integer color, and WithAlpha(1) forces full
            // opacity regardless of its alpha bits.
            return Color.FromInt((int)seedColor).WithAlpha(1);
        }

        public static event EventHandler? ThemeChanged;
        /// <summary>
        /// Handlers added here are stored in themeChangedWeakEvent rather than in ThemeChanged;
        /// RaiseThemeChanged raises both lists.
        /// </summary>
        public static event EventHandler? ThemeChangedWeakEvent {
            add => themeChangedWeakEvent.Add(value);
            remove => themeChangedWeakEvent.Remove(value);
        }

        internal static void EnsureInitialized() {
            // Does nothing until an Application exists, so it can safely be retried; once
            // isInitialized is set, every later call is a no-op, which avoids subscribing twice.
            if(Application.Current == null || isInitialized) return;
            Application.Current.RequestedThemeChanged += ApplicationThemeChanged;
            PlatformThemeManager.SeedColorChanged += SeedColorChanged;
            // The handlers are attached before Initialize, so a SeedColorChanged raised during
            // initialization is already handled.
            PlatformThemeManager.Initialize();
            isInitialized = true;
        }
        private static void ApplicationThemeChanged(object? sender, EventArgs e) {
            RaiseThemeChanged();
        }

        private static void RaiseThemeChanged() {
            // The platform manager reacts first, so system bars are updated before any subscriber
            // re-reads colors.
            PlatformThemeManager.OnThemeChanged();
            ThemeChanged?.Invoke(null, EventArgs.Empty);
            themeChangedWeakEvent.Raise(null, EventArgs.Empty);
        }

        private static void SeedColorChanged(object? sender, EventArgs e) {
            // systemTheme is rebuilt even while it is not selected, so turning
            // UseAndroidSystemColor on later picks up the latest seed; subscribers hear about the
            // change only while the flag is on.
            systemTheme = new Theme(PlatformThemeManager.SystemSeedColor);
            if(useAndroidSystemColor) RaiseThemeChanged();
        }
    }
}
