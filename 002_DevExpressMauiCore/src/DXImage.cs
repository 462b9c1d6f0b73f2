using DevExpress.Maui.Core.Internal;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Core {
    /// <summary>
    /// An image whose visible pixels can be painted in one colour.
    /// </summary>
    public class DXImage : Image {
        public static readonly BindableProperty TintColorProperty = new BPRegistrar<DXImage>().Create<Color>(nameof(TintColor), null);
        /// <summary>
        /// Replaces the colour of every pixel and keeps its transparency; null shows the image's
        /// own colours.
        /// </summary>
        public Color TintColor {
            get { return (Color)GetValue(TintColorProperty); }
            set { SetValue(TintColorProperty, value); }
        }
    }
}
