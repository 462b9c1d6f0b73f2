#if ANDROID || IOS

using System;
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Core.Internal {
    public partial class DXVirtualItemPanel : DXViewBase, IDXScrollInfo {
        readonly DXVirtualItemPanelLayout layout;


        public ObservableCollection<VisualElement> Children => VisualChildrenCore;

        public bool IsVertical {
            get => layout.IsVertical;
            set {
                layout.IsVertical = value;
                InvalidateMeasure();
            }
        }

        public int ItemsCount {
            get => layout.ItemsCount;
            set {
                layout.ItemsCount = value;
                InvalidateMeasure();
            }
        }

        public System.Func<int, (object, int)> ItemGetter {
            get => layout.ItemGetter;
            set {
                layout.ItemGetter = value;
                InvalidateMeasure();
            }
        }

        public System.Func<(object, int), View> ViewFactory {
            get => layout.ViewFactory;
            set {
                layout.ViewFactory = value;
                Clear();
                InvalidateMeasure();
            }
        }

        public System.Action<View, object> ViewBinding {
            get => layout.ViewBinding;
            set {
                layout.ViewBinding = value;
                InvalidateMeasure();
            }
        }

        internal VisibleElementCollection VisibleElements => layout.VisibleElements;

        Point Offset {
            get => layout.Offset;
            set {
                Point newOffset = new Point(Math.Max(0, value.X), Math.Max(0, value.Y));
                if(Offset == newOffset) return;
                layout.Offset = newOffset;
                InvalidateMeasure();
            }
        }
        double ExtentWidth { get; set; }
        double ExtentHeight { get; set; }

        internal double ViewportWidth { get; private set; } = -1;
        internal double ViewportHeight { get; private set; } = -1;

        IDXScrollView? ScrollView { get; set; }


        public DXVirtualItemPanel() : base() {
            layout = new DXVirtualItemPanelLayout((x) => Children.Add((VisualElement)x.View));
        }

        internal void ScrollTo(int index) {
            layout.ScrollTo(index, out Point diff, DXScrollToPosition.Start);
            Offset = diff;
        }

        internal void ScrollIntoView(int index, double dx, double dy) {
        }
        internal void MakeVisible(int index) {
            layout.ScrollTo(index, out Point diff, DXScrollToPosition.Unknown);
            Offset = diff;
        }
        internal void ScrollTo(double x, double y) {
            if(ScrollView == null || (ScrollView.ScrollX == x && ScrollView.ScrollY == y)) return;
            ScrollView.ScrollTo(x, y);
        }

        internal void Zoom(double scale, Point focusPointInViewport) {
            layout.Zoom(scale, focusPointInViewport, out Point newOffset);
            if(Offset == newOffset) {
                InvalidateMeasure();
                return;
            }
            Offset = newOffset;
        }
        internal void Zoom(double scale) {
            Zoom(scale, new Point(ViewportWidth / 2, ViewportHeight / 2));
        }

        internal void Clear() {
            Children.Clear();
            layout.Clear(true);
            Offset = Point.Zero;
            ScrollTo(0, 0);
        }

        protected override Size MeasureCore(Size s) {
            ViewportWidth = s.Width;
            ViewportHeight = s.Height;
            if(ItemGetter == null || ItemsCount == 0 || ViewFactory == null) {
                ExtentWidth = IsVertical ? ViewportWidth : 0;
                ExtentHeight = IsVertical ? 0 : ViewportHeight;
                Offset = Point.Zero;
                return Size.Zero;
            }

            if(ScrollView != null) {
                ViewportWidth = ScrollView.ViewportWidth;
                ViewportHeight = ScrollView.ViewportHeight;
            }

            ViewportWidth = double.IsInfinity(ViewportWidth) ? DisplayHelper.CurrentScreenWidth : ViewportWidth;

            ViewportHeight = double.IsInfinity(ViewportHeight) ? DisplayHelper.CurrentScreenHeight : ViewportHeight;

            var size = layout.Measure(ViewportWidth, ViewportHeight);
            ExtentWidth = size.Width;
            ExtentHeight = size.Height;

            CorrectOffsetIfNeeded();
            return size;
        }

        protected override void ArrangeCore(Rect bounds) {
            layout.ArrangeChildren(bounds.Size);
            ScrollTo(Offset.X, Offset.Y);
        }

        void OnOrientationChanged() {
            layout.Clear(false);
            InvalidateMeasure();
        }

        void IDXScrollInfo.ScrollTo(double x, double y) { Offset = new Point(x, y); }

        void IDXScrollInfo.ScrollTo(int index) { ScrollTo(index); }

        void IDXScrollInfo.MakeVisible(int index) { MakeVisible(index); }

        void IDXScrollInfo.SetScrollView(IDXScrollView scrollView) { ScrollView = scrollView; }

        double IDXScrollInfo.ViewportWidth => ViewportWidth;
        double IDXScrollInfo.ViewportHeight => ViewportHeight;

        double IDXScrollInfo.OffsetX => Offset.X;
        double IDXScrollInfo.OffsetY => Offset.Y;

        double IDXScrollInfo.ExtentWidth => ExtentWidth;
        double IDXScrollInfo.ExtentHeight => ExtentHeight;
    }
}

#endif
