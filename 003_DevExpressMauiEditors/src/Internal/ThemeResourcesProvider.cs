using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Editors.Internal {
	/// <summary>
	/// The editors' default colors, taken from the current theme's color roles each time they
	/// are read, so they follow theme changes.
	/// </summary>
	public static class ThemeResourcesProvider {
		static ThemeColorScheme Scheme { get { return ThemeManager.Theme.Scheme; } }

		public static Color SliderActiveColor { get { return Scheme.Primary; } }
		public static Color SliderInactiveColor { get { return Scheme.SecondaryContainer; } }
		public static Color SliderActiveTickmarkColor { get { return Scheme.OnPrimary; } }
		public static Color SliderTickmarkColor { get { return Scheme.OnSecondaryContainer; } }
		/// <summary>
		/// A disabled slider is drawn in the on-surface color: the active parts and thumb at 38%,
		/// the rest at 12%.
		/// </summary>
		public static Color SliderDisabledColor(bool isActive) {
			return Scheme.OnSurface.OverrideAlpha(isActive ? 0.38 : 0.12);
		}
	}
}
