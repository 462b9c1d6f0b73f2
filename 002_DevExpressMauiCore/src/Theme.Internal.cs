/*
 * Derives a complete set of light and dark color roles from a single seed color. Theme converts
 * the seed to an HCT model and builds six tonal palettes from its hue and chroma, using a fixed
 * chroma level for most palettes, then wraps itself in a ThemeColorScheme. Each scheme property
 * indexes one palette by tone and picks that tone from ThemeManager.IsLightTheme at the moment it
 * is read, so the same scheme returns different colors after the application switches between
 * light and dark. The scheme's indexer maps a ThemeColor value onto those same properties.
 */
using System;
using Microsoft.Maui.Graphics;
using DevExpress.Maui.Core.Internal;

namespace DevExpress.Maui.Core {
    /// <summary>
    /// A theme is the set of six palettes plus the scheme that reads them.
    /// </summary>
    public class Theme {
        #region Internal

        /// <summary>
        /// The palettes are init-only, so a built theme does not change; using a different seed
        /// means creating a new Theme.
        /// </summary>
        public TonalPalette Primary { get; init; }
        public TonalPalette Secondary { get; init; }
        public TonalPalette Tertiary { get; init; }
        public TonalPalette Neutral { get; init; }
        public TonalPalette NeutralVariant { get; init; }
        public TonalPalette Error { get; init; }
        public ThemeColorScheme Scheme{ get; init; }

        /// <summary>
        /// Leaves every palette and Scheme null unless an object initializer sets them; reading a
        /// role from a scheme built on such a theme then throws, because the palette it indexes is
        /// null.
        /// </summary>
        public Theme() {
        }
        public Theme(Color source) : this(new HCTColorModel(source)) {
        }
        /// <summary>
        /// The enum value itself is the packed color: GetSeedColor reads it as an integer color and
        /// forces full opacity.
        /// </summary>
        public Theme(ThemeSeedColor source) : this(ThemeManager.GetSeedColor(source)) {
        }
        internal Theme(HCTColorModel source) {
            // Only the seed's hue and chroma are used, not its tone, because each palette supplies
            // its own tones.
            double hue = source.Hue;
            double chroma = source.Chroma;
            // Primary keeps the seed's chroma but never drops below 48: a seed with chroma 30
            // gives 48, while one with chroma 70 keeps 70.
            Primary = new TonalPalette(hue, Math.Max(48, chroma));
            // Secondary, Neutral and NeutralVariant share the seed's hue but use fixed low chroma
            // values (16, 4 and 8), so they stay muted however saturated the seed is.
            Secondary = new TonalPalette(hue, 16);
            // Tertiary rotates the hue by 60 and uses chroma 24; the sum is passed on without
            // wrapping, so a hue of 330 becomes 390.
            Tertiary = new TonalPalette(hue + 60, 24);
            Neutral = new TonalPalette(hue, 4);
            NeutralVariant = new TonalPalette(hue, 8);
            // Error ignores the seed entirely and uses hue 25 and chroma 84 for every theme.
            Error = new TonalPalette(25, 84);
            // The scheme keeps a reference to this theme and reads the palettes lazily, on each
            // access.
            Scheme = new ThemeColorScheme(this);            
        }
        #endregion
    }
    /// <summary>
    /// Role colors are not cached: every property looks up its tone on each read, which is why
    /// extensions can simply read again after ThemeChanged.
    /// </summary>
    public class ThemeColorScheme {
        /// <summary>
        /// This is the owning theme; the scheme never copies its palettes, so it always reflects
        /// the palettes that Theme holds.
        /// </summary>
        Theme theme;
        public Color Primary {
            get {
                // This is the pattern for every mode-dependent role. Dark mode means anything
                // other than AppTheme.Light, including Unspecified, and picks the lighter tone (80
                // here), while light mode picks the darker one (40).
                if(!ThemeManager.IsLightTheme) return theme.Primary[80];
                return theme.Primary[40];
            }
        }
        public Color OnPrimary {
            get {
                // On-colors sit far from their base tone: Primary is 40 in light and 80 in dark,
                // while OnPrimary is 100 in light and 20 in dark, so content keeps its contrast in
                // both modes.
                if(!ThemeManager.IsLightTheme) return theme.Primary[20];
                return theme.Primary[100];
            }
        }
        /// <summary>
        /// The container pair reverses the base pair: PrimaryContainer is 90 in light and 30 in
        /// dark, and OnPrimaryContainer is 10 in light and 90 in dark.
        /// </summary>
        public Color PrimaryContainer {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Primary[30];
                return theme.Primary[90];
            }
        }
        public Color OnPrimaryContainer {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Primary[90];
                return theme.Primary[10];
            }
        }
        /// <summary>
        /// Fixed roles ignore light and dark mode: PrimaryFixed is always tone 90 and is paired
        /// with OnPrimaryFixed at tone 10.
        /// </summary>
        public Color PrimaryFixed {
            get {
                return theme.Primary[90];
            }
        }
        public Color OnPrimaryFixed {
            get {
                return theme.Primary[10];
            }
        }
        /// <summary>
        /// The dim fixed pair is also mode-independent: PrimaryFixedDim is tone 80 and
        /// OnPrimaryFixedVariant is tone 30.
        /// </summary>
        public Color PrimaryFixedDim {
            get {
                return theme.Primary[80];
            }
        }
        public Color OnPrimaryFixedVariant {
            get {
                return theme.Primary[30];
            }
        }
        /// <summary>
        /// The Secondary roles repeat the Primary tone mapping exactly, only against the Secondary
        /// palette.
        /// </summary>
        public Color Secondary {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Secondary[80];
                return theme.Secondary[40];
            }
        }
        public Color OnSecondary {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Secondary[20];
                return theme.Secondary[100];
            }
        }
        public Color SecondaryContainer {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Secondary[30];
                return theme.Secondary[90];
            }
        }
        public Color OnSecondaryContainer {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Secondary[90];
                return theme.Secondary[10];
            }
        }
        public Color SecondaryFixed {
            get {
                return theme.Secondary[90];
            }
        }
        public Color OnSecondaryFixed {
            get {
                return theme.Secondary[10];
            }
        }
        public Color SecondaryFixedDim {
            get {
                return theme.Secondary[80];
            }
        }
        public Color OnSecondaryFixedVariant {
            get {
                return theme.Secondary[30];
            }
        }
        /// <summary>
        /// The Tertiary roles use the same tone mapping against the rotated-hue Tertiary palette.
        /// </summary>
        public Color Tertiary {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Tertiary[80];
                return theme.Tertiary[40];
            }
        }
        public Color OnTertiary {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Tertiary[20];
                return theme.Tertiary[100];
            }
        }
        public Color TertiaryContainer {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Tertiary[30];
                return theme.Tertiary[90];
            }
        }
        public Color OnTertiaryContainer {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Tertiary[90];
                return theme.Tertiary[10];
            }
        }
        public Color TertiaryFixed {
            get {
                return theme.Tertiary[90];
            }
        }
        public Color OnTertiaryFixed {
            get {
                return theme.Tertiary[10];
            }
        }
        public Color TertiaryFixedDim {
            get {
                return theme.Tertiary[80];
            }
        }
        public Color OnTertiaryFixedVariant {
            get {
                return theme.Tertiary[30];
            }
        }
        /// <summary>
        /// The Error roles use the same tone mapping against the fixed Error palette, so they look
        /// alike across all seeds.
        /// </summary>
        public Color Error {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Error[80];
                return theme.Error[40];
            }
        }
        public Color OnError {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Error[20];
                return theme.Error[100];
            }
        }
        public Color ErrorContainer {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Error[30];
                return theme.Error[90];
            }
        }
        public Color OnErrorContainer {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Error[90];
                return theme.Error[10];
            }
        }
        /// <summary>
        /// Outline comes from NeutralVariant and shifts only slightly between modes: 50 in light
        /// and 60 in dark.
        /// </summary>
        public Color Outline {
            get {
                if(!ThemeManager.IsLightTheme) return theme.NeutralVariant[60];
                return theme.NeutralVariant[50];
            }
        }
        /// <summary>
        /// Background and Surface resolve to identical tones (98 in light, 6 in dark) and differ
        /// only in role; the same holds for their on-colors (10 and 90).
        /// </summary>
        public Color Background {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Neutral[6];
                return theme.Neutral[98];
            }
        }
        public Color OnBackground {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Neutral[90];
                return theme.Neutral[10];
            }
        }
        public Color Surface {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Neutral[6];
                return theme.Neutral[98];
            }
        }
        public Color OnSurface {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Neutral[90];
                return theme.Neutral[10];
            }
        }
        /// <summary>
        /// SurfaceVariant and OnSurfaceVariant swap tones 90 and 30 between the two modes.
        /// </summary>
        public Color SurfaceVariant {
            get {
                if(!ThemeManager.IsLightTheme) return theme.NeutralVariant[30];
                return theme.NeutralVariant[90];
            }
        }
        public Color OnSurfaceVariant {
            get {
                if(!ThemeManager.IsLightTheme) return theme.NeutralVariant[90];
                return theme.NeutralVariant[30];
            }
        }
        /// <summary>
        /// The inverse roles flip the usual mapping: in light mode InverseSurface is dark (20) with
        /// InverseOnSurface at 95, and in dark mode InverseSurface is light (90) with
        /// InverseOnSurface at 20.
        /// </summary>
        public Color InverseSurface {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Neutral[90];
                return theme.Neutral[20];
            }
        }
        public Color InverseOnSurface {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Neutral[20];
                return theme.Neutral[95];
            }
        }
        /// <summary>
        /// InversePrimary uses the opposite of Primary's tones: 80 in light mode and 40 in dark
        /// mode.
        /// </summary>
        public Color InversePrimary {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Primary[40];
                return theme.Primary[80];
            }
        }
        /// <summary>
        /// Shadow and Scrim are both Neutral tone 0 in either mode.
        /// </summary>
        public Color Shadow {
            get {
                return theme.Neutral[0];
            }
        }
        public Color Scrim {
            get {
                return theme.Neutral[0];
            }
        }
        /// <summary>
        /// SurfaceTint returns exactly the same tones as Primary.
        /// </summary>
        public Color SurfaceTint {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Primary[80];
                return theme.Primary[40];
            }
        }        
        public Color OutlineVariant {
            get {
                if(!ThemeManager.IsLightTheme) return theme.NeutralVariant[30];
                return theme.NeutralVariant[80];
            }
        }
        /// <summary>
        /// The surface containers form a ladder. From Lowest to Highest they run 100, 96, 94, 92,
        /// 90 in light mode and 4, 10, 12, 17, 24 in dark mode, so each step up moves away from the
        /// page extreme.
        /// </summary>
        public Color SurfaceContainerHighest {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Neutral[24];
                return theme.Neutral[90];
            }
        }
        public Color SurfaceContainerHigh {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Neutral[17];
                return theme.Neutral[92];
            }
        }
        public Color SurfaceContainer {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Neutral[12];
                return theme.Neutral[94];
            }
        }
        public Color SurfaceContainerLow {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Neutral[10];
                return theme.Neutral[96];
            }
        }
        public Color SurfaceContainerLowest {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Neutral[4];
                return theme.Neutral[100];
            }
        }
        /// <summary>
        /// In dark mode SurfaceBright equals SurfaceContainerHighest (24) and SurfaceDim equals
        /// Background (6); in light mode SurfaceBright is 98 and SurfaceDim is 87.
        /// </summary>
        public Color SurfaceBright {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Neutral[24];
                return theme.Neutral[98];
            }
        }        
        public Color SurfaceDim {
            get {
                if(!ThemeManager.IsLightTheme) return theme.Neutral[6];
                return theme.Neutral[87];
            }
        }        
        /// <summary>
        /// Each ThemeColor case maps to the property of the same name; any other value, including
        /// an undefined integer cast to ThemeColor, throws NotImplementedException.
        /// </summary>
        private Color ColorFromEnum(ThemeColor schemeColor) {
            switch (schemeColor) {
                case ThemeColor.Primary:
                    return Primary;
                case ThemeColor.OnPrimary:
                    return OnPrimary;
                case ThemeColor.PrimaryContainer:
                    return PrimaryContainer;
                case ThemeColor.OnPrimaryContainer:
                    return OnPrimaryContainer;
                case ThemeColor.PrimaryFixed:
                    return PrimaryFixed;
                case ThemeColor.OnPrimaryFixed:
                    return OnPrimaryFixed;
                case ThemeColor.PrimaryFixedDim:
                    return PrimaryFixedDim;
                case ThemeColor.OnPrimaryFixedVariant:
                    return OnPrimaryFixedVariant;
                case ThemeColor.Secondary:
                    return Secondary;
                case ThemeColor.OnSecondary:
                    return OnSecondary;
                case ThemeColor.SecondaryContainer:
                    return SecondaryContainer;
                case ThemeColor.OnSecondaryContainer:
                    return OnSecondaryContainer;
                case ThemeColor.SecondaryFixed:
                    return SecondaryFixed;
                case ThemeColor.OnSecondaryFixed:
                    return OnSecondaryFixed;
                case ThemeColor.SecondaryFixedDim:
                    return SecondaryFixedDim;
                case ThemeColor.OnSecondaryFixedVariant:
                    return OnSecondaryFixedVariant;
                case ThemeColor.Tertiary:
                    return Tertiary;
                case ThemeColor.OnTertiary:
                    return OnTertiary;
                case ThemeColor.TertiaryContainer:
                    return TertiaryContainer;
                case ThemeColor.OnTertiaryContainer:
                    return OnTertiaryContainer;
                case ThemeColor.TertiaryFixed:
                    return TertiaryFixed;
                case ThemeColor.OnTertiaryFixed:
                    return OnTertiaryFixed;
                case ThemeColor.TertiaryFixedDim:
                    return TertiaryFixedDim;
                case ThemeColor.OnTertiaryFixedVariant:
                    return OnTertiaryFixedVariant;
                case ThemeColor.Error:
                    return Error;
                case ThemeColor.OnError:
                    return OnError;
                case ThemeColor.ErrorContainer:
                    return ErrorContainer;
                case ThemeColor.OnErrorContainer:
                    return OnErrorContainer;
                case ThemeColor.Outline:
                    return Outline;
                case ThemeColor.Background:
                    return Background;
                case ThemeColor.OnBackground:
                    return OnBackground;
                case ThemeColor.Surface:
                    return Surface;
                case ThemeColor.OnSurface:
                    return OnSurface;
                case ThemeColor.SurfaceVariant:
                    return SurfaceVariant;
                case ThemeColor.OnSurfaceVariant:
                    return OnSurfaceVariant;
                case ThemeColor.InverseSurface:
                    return InverseSurface;
                case ThemeColor.InverseOnSurface:
                    return InverseOnSurface;
                case ThemeColor.InversePrimary:
                    return InversePrimary;
                case ThemeColor.Shadow:
                    return Shadow;
                case ThemeColor.Scrim:
                    return Scrim;
                case ThemeColor.SurfaceTint:
                    return SurfaceTint;
                case ThemeColor.OutlineVariant:
                    return OutlineVariant;
                case ThemeColor.SurfaceContainerHighest:
                    return SurfaceContainerHighest;
                case ThemeColor.SurfaceContainerHigh:
                    return SurfaceContainerHigh;
                case ThemeColor.SurfaceContainer:
                    return SurfaceContainer;
                case ThemeColor.SurfaceContainerLow:
                    return SurfaceContainerLow;
                case ThemeColor.SurfaceContainerLowest:
                    return SurfaceContainerLowest;
                case ThemeColor.SurfaceBright:
                    return SurfaceBright;
                case ThemeColor.SurfaceDim:
                    return SurfaceDim;
                default:
                    throw new NotImplementedException();
            }
        }

        public ThemeColorScheme(Theme theme) {
            this.theme = theme;
        }

        /// <summary>
        /// Evaluates the switch on every access, so the result follows the current light or dark
        /// mode just as the properties do.
        /// </summary>
        public Color this[ThemeColor schemeColor] {
            get {
                return ColorFromEnum(schemeColor);
            }
        }
    }
}
