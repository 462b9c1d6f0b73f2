/*
 * Supplies editor colors from the current theme: the form and page backgrounds are read from
 * ThemeManager's scheme on every get, with nothing cached here.
 */
using Microsoft.Maui.Graphics;
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Internal;

namespace DevExpress.Maui.HtmlEditor.Internal {
    public class HtmlEditActualAppearance : ActualAppearanceBase {
        internal HtmlEditActualAppearance(HtmlEdit owner) : base(owner) {
        }

        protected override HtmlEdit Element => (HtmlEdit)base.Element;

        public Color FormBackgroundColor {
            get {
                return ThemeManager.Theme.Scheme.SurfaceContainer;
            }
        }

        public Color PageBackgroundColor {
            get {
                return ThemeManager.Theme.Scheme.Surface;
            }
        }
    }
}
