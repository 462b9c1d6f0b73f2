using DevExpress.Maui.Core.Internal;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Core {
    /// <summary>
    /// A line: horizontal (a row Thickness high) or vertical (a column Thickness wide).
    /// SideMargin.Width is the gap before the line's start and SideMargin.Height the gap after
    /// its end.
    /// </summary>
    public class DXSeparator : DXViewBase {
        static readonly BPRegistrar<DXSeparator> BP = new BPRegistrar<DXSeparator>();
        public static readonly BindableProperty OrientationProperty = BP.Create<StackOrientation>(nameof(Orientation), StackOrientation.Horizontal, (x, ov, nv) => x.InvalidateMeasure());
        public static readonly BindableProperty SideMarginProperty = BP.Create<Size>(nameof(SideMargin), Size.Zero, (x, ov, nv) => x.InvalidateMeasure());
        public static readonly BindableProperty ColorProperty = BP.Create<Color>(nameof(Color), null);
        public static readonly BindableProperty ThicknessProperty = BP.Create<double>(nameof(Thickness), 1d, (x, ov, nv) => x.InvalidateMeasure());

        public StackOrientation Orientation {
            get { return (StackOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
        public Size SideMargin {
            get { return (Size)GetValue(SideMarginProperty); }
            set { SetValue(SideMarginProperty, value); }
        }
        public Color Color {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
        public double Thickness {
            get { return (double)GetValue(ThicknessProperty); }
            set { SetValue(ThicknessProperty, value); }
        }

        /// <summary>
        /// Along the line only the two side margins are needed; the line stretches to whatever
        /// length it is given.
        /// </summary>
        protected override Size MeasureCore(Size s) {
            double length = SideMargin.Width + SideMargin.Height;
            return Orientation == StackOrientation.Horizontal ? new Size(length, Thickness) : new Size(Thickness, length);
        }
    }
}
