using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Core {
    /// <summary>
    /// Where a stack of items sits along its axis when the bounds are longer than the stack.
    /// </summary>
    public enum LayoutItemAlignment { Start, Center, End }

    /// <summary>
    /// Stacks its children from top to bottom, each as wide as the layout. The static helpers
    /// do the stacking for other views: Measure and ArrangeInverse stack vertically, Arrange
    /// horizontally.
    /// </summary>
    public class DXStackLayout : DXViewBase {
        public ObservableCollection<VisualElement> Children => VisualChildrenCore;

        protected override Size MeasureCore(Size s) {
            return Measure(s, 0, VisualChildrenCore, MeasureChild);
        }
        protected override void ArrangeCore(Rect bounds) {
            var sizes = VisualChildrenCore.Select(x => new DXSize(new Size(-1), new Size(double.PositiveInfinity), x.IsVisible ? GetDesiredSize(x) : Size.Zero)).ToList();
            ArrangeInverse(LayoutItemAlignment.Start, bounds, sizes, 0, (i, r) => ArrangeChild(VisualChildrenCore[i], r));
        }

        /// <summary>
        /// Measures each visible child with the full width and unbounded height; the stack is as
        /// wide as its widest child and as high as its children and the spacing between them.
        /// </summary>
        public static Size Measure(Size available, double spacing, IEnumerable<VisualElement> children, Func<VisualElement, Size, Size> measureChild) {
            double width = 0, height = 0;
            int count = 0;
            foreach(VisualElement child in children) {
                if(!child.IsVisible) continue;
                Size size = measureChild(child, new Size(available.Width, double.PositiveInfinity));
                width = Math.Max(width, size.Width);
                height += size.Height;
                count++;
            }
            if(count > 1) height += spacing * (count - 1);
            return new Size(width, height);
        }
        /// <summary>
        /// Places the items left to right, each with its actual width and the full height of the
        /// bounds, and hands each rectangle to arrange.
        /// </summary>
        public static void Arrange(LayoutItemAlignment alignment, Rect bounds, IList<DXSize> sizes, double spacing, Action<int, Rect> arrange) {
            double x = Start(alignment, bounds.X, bounds.Width, sizes.Sum(s => s.ActualSize.Width) + spacing * Math.Max(0, sizes.Count - 1));
            for(int i = 0; i < sizes.Count; i++) {
                double width = sizes[i].ActualSize.Width;
                arrange(i, new Rect(x, bounds.Y, width, bounds.Height));
                x += width + spacing;
            }
        }
        /// <summary>
        /// Places the items top to bottom, each with its actual height and the full width of the
        /// bounds.
        /// </summary>
        public static void ArrangeInverse(LayoutItemAlignment alignment, Rect bounds, IList<DXSize> sizes, double spacing, Action<int, Rect> arrange) {
            double y = Start(alignment, bounds.Y, bounds.Height, sizes.Sum(s => s.ActualSize.Height) + spacing * Math.Max(0, sizes.Count - 1));
            for(int i = 0; i < sizes.Count; i++) {
                double height = sizes[i].ActualSize.Height;
                arrange(i, new Rect(bounds.X, y, bounds.Width, height));
                y += height + spacing;
            }
        }
        static double Start(LayoutItemAlignment alignment, double start, double available, double length) {
            switch(alignment) {
                case LayoutItemAlignment.Center: return start + (available - length) / 2;
                case LayoutItemAlignment.End: return start + available - length;
                default: return start;
            }
        }

        /// <summary>
        /// An item's size: the requested size where one is given (a negative side means none),
        /// else the desired size, and never more than the maximum.
        /// </summary>
        public class DXSize {
            public DXSize(Size request, Size maximum, Size desired) {
                Request = request;
                Maximum = maximum;
                Desired = desired;
            }
            public Size Request { get; }
            public Size Maximum { get; }
            public Size Desired { get; }
            public Size ActualSize => new Size(Resolve(Request.Width, Maximum.Width, Desired.Width), Resolve(Request.Height, Maximum.Height, Desired.Height));

            static double Resolve(double request, double maximum, double desired) {
                return Math.Min(request >= 0 ? request : desired, maximum);
            }
        }
    }
}
