/*
 * Provides XAML markup extensions that resolve theme colors and re-evaluate whenever
 * ThemeManager.ThemeChanged fires. ThemeColorExtension looks up a named role in the current
 * theme's scheme. The palette extensions instead pick an explicit tone, one for light mode and one
 * for dark, from a single palette of the current theme. All of them apply Alpha to the color
 * through OverrideAlpha.
 */
using System;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Core {
    /// <summary>
    /// Key is the content property, so the role name can be given without naming the property.
    /// </summary>
    [ContentProperty(nameof(Key))]
    public class ThemeColorExtension : DynamicMarkupExtensionBase {        
        public ThemeColor Key {  get; set; }        
        public double Alpha { get; set; } = 1d;
        protected override object? GetValue() {
            // Both ThemeManager.Theme and its Scheme are read on every evaluation, so after Theme
            // is replaced or UseAndroidSystemColor is toggled, the new theme's role is returned.
            return ThemeManager.Theme.Scheme[Key].OverrideAlpha(Alpha);
        }
        protected override void Subscribe() {
            // ThemeChanged is a static event, so this subscription keeps the extension alive until
            // Unsubscribe removes it.
            ThemeManager.ThemeChanged += OnRequestedThemeChanged;
        }
        protected override void Unsubscribe() {
            ThemeManager.ThemeChanged -= OnRequestedThemeChanged;
        }
        /// <summary>
        /// There is nothing to prepare per target, because the value is always a Color whatever the
        /// property type is.
        /// </summary>
        protected override void OnBeforeProvideValue(Type propType) {
        }
        void OnRequestedThemeChanged(object? sender, EventArgs e) {
            UpdateValue();
        }
    }
    public abstract class ThemeColorExtensionBase : DynamicMarkupExtensionBase {
        protected abstract Color GetTone(int tone);
        /// <summary>
        /// Light and Dark are tone numbers and both default to 0. For example, Light=40 and Dark=80
        /// gives tone 80 whenever the requested theme is not AppTheme.Light.
        /// </summary>
        public int Light { get; set; }        
        public int Dark { get; set; }        
        public double Alpha { get; set; } = 1d;
        protected override object? GetValue() {                        
            bool light = ThemeManager.IsLightTheme;
            return GetTone(light ? Light : Dark).OverrideAlpha(Alpha);
        }
        protected override void Subscribe() {
            ThemeManager.ThemeChanged += OnRequestedThemeChanged;
        }
        protected override void Unsubscribe() {
            ThemeManager.ThemeChanged -= OnRequestedThemeChanged;
        }
        protected override void OnBeforeProvideValue(Type propType) { }
        void OnRequestedThemeChanged(object? sender, EventArgs e) {
            UpdateValue();            
        }
    }
    /// <summary>
    /// Each subclass differs only in which palette of the current ThemeManager.Theme it indexes,
    /// and that palette is looked up again on every evaluation.
    /// </summary>
    public class ThemePrimaryColorExtension : ThemeColorExtensionBase {
        protected override Color GetTone(int tone) {
            return ThemeManager.Theme.Primary[tone];
        }
    }

    public class ThemeSecondaryColorExtension : ThemeColorExtensionBase {
        protected override Color GetTone(int tone) {
            return ThemeManager.Theme.Secondary[tone];
        }
    }

    public class ThemeTertiaryColorExtension : ThemeColorExtensionBase {
        protected override Color GetTone(int tone) {
            return ThemeManager.Theme.Tertiary[tone];
        }
    }

    public class ThemeErrorColorExtension : ThemeColorExtensionBase {
        protected override Color GetTone(int tone) {
            return ThemeManager.Theme.Error[tone];
        }
    }

    public class ThemeNeutralColorExtension : ThemeColorExtensionBase {
        protected override Color GetTone(int tone) {
            return ThemeManager.Theme.Neutral[tone];
        }
    }

    public class ThemeNeutralVariantColorExtension : ThemeColorExtensionBase {
        protected override Color GetTone(int tone) {
            return ThemeManager.Theme.NeutralVariant[tone];
        }
    }    
}
