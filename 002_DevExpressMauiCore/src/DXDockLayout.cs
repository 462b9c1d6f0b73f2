/*
 * Measures and arranges in two passes. Docked children go first, in collection order, and each
 * takes a strip from the still-free rectangle. The undocked children then all share what is left.
 * Hidden children count as zero size in both passes.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Core {
    /// <summary>
    /// Places the children with a Dock set along the layout's edges, in the order they were
    /// added, each taking its desired size from the space still free; the children without a
    /// Dock share the space left in the middle.
    /// </summary>
    public class DXDockLayout : DXViewBase {
        /// <summary>
        /// Only a DXDockLayout parent is measured again; under any other parent the value is stored
        /// but unused.
        /// </summary>
        public static readonly BindableProperty DockProperty = BindableProperty.CreateAttached("Dock", typeof(Dock), typeof(DXDockLayout), Dock.Left,
            propertyChanged: (b, ov, nv) => ((b as Element)?.Parent as DXDockLayout)?.InvalidateMeasure());

        public static Dock GetDock(BindableObject view) { return (Dock)view.GetValue(DockProperty); }
        public static void SetDock(BindableObject view, Dock value) { view.SetValue(DockProperty, value); }

        public ObservableCollection<VisualElement> Children => VisualChildrenCore;

        /// <summary>
        /// IsSet decides, not the value: an unset child reads as Left from GetDock yet fills the
        /// middle.
        /// </summary>
        static bool IsDocked(VisualElement child) => child.IsSet(DockProperty);

        protected override Size MeasureCore(Size s) {
            double usedWidth = 0, usedHeight = 0, width = 0, height = 0;
            foreach(VisualElement child in VisualChildrenCore.Where(IsDocked)) {
                // Each docked child sees only the space earlier ones left, so collection order
                // decides who gets room first.
                Size size = MeasureChild(child, new Size(Math.Max(0, s.Width - usedWidth), Math.Max(0, s.Height - usedHeight)));
                if(GetDock(child) == Dock.Left || GetDock(child) == Dock.Right) {
                    // A side child spans the free height, so it raises the total height only on
                    // top of what earlier top and bottom children used. Example in 300×300: Left
                    // 50×100 then Top 200×30 give usedWidth 50, usedHeight 30, width 250, height
                    // 100.
                    height = Math.Max(height, usedHeight + size.Height);
                    usedWidth += size.Width;
                } else {
                    width = Math.Max(width, usedWidth + size.Width);
                    usedHeight += size.Height;
                }
            }
            Size rest = new Size(Math.Max(0, s.Width - usedWidth), Math.Max(0, s.Height - usedHeight));
            double fillWidth = 0, fillHeight = 0;
            foreach(VisualElement child in VisualChildrenCore.Where(x => !IsDocked(x))) {
                Size size = MeasureChild(child, rest);
                fillWidth = Math.Max(fillWidth, size.Width);
                fillHeight = Math.Max(fillHeight, size.Height);
            }
            // Continuing: a 100×100 fill child measured in 250×270 gives max(250, 50+100) = 250 by
            // max(100, 30+100) = 130.
            return new Size(Math.Max(width, usedWidth + fillWidth), Math.Max(height, usedHeight + fillHeight));
        }
        protected override void ArrangeCore(Rect bounds) {
            Rect rest = bounds;
            foreach(VisualElement child in VisualChildrenCore.Where(IsDocked)) {
                // Hidden children get zero size, matching MeasureChild, so they take no strip.
                Size size = child.IsVisible ? GetDesiredSize(child) : Size.Zero;
                // Clamping keeps rest from going negative; once space runs out, later children get
                // zero-width or zero-height strips.
                double width = Math.Min(size.Width, rest.Width), height = Math.Min(size.Height, rest.Height);
                switch(GetDock(child)) {
                    case Dock.Left:
                        ArrangeChild(child, new Rect(rest.X, rest.Y, width, rest.Height));
                        rest = new Rect(rest.X + width, rest.Y, rest.Width - width, rest.Height);
                        break;
                    case Dock.Right:
                        ArrangeChild(child, new Rect(rest.Right - width, rest.Y, width, rest.Height));
                        rest = new Rect(rest.X, rest.Y, rest.Width - width, rest.Height);
                        break;
                    case Dock.Top:
                        ArrangeChild(child, new Rect(rest.X, rest.Y, rest.Width, height));
                        rest = new Rect(rest.X, rest.Y + height, rest.Width, rest.Height - height);
                        break;
                    // Bottom and any value other than Left, Right and Top end here, as MeasureCore
                    // treats them as vertical.
                    default:
                        ArrangeChild(child, new Rect(rest.X, rest.Bottom - height, rest.Width, height));
                        rest = new Rect(rest.X, rest.Y, rest.Width, rest.Height - height);
                        break;
                }
            }
            foreach(VisualElement child in VisualChildrenCore.Where(x => !IsDocked(x)))
                ArrangeChild(child, rest);
        }
    }
}
