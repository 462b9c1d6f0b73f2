/*
 * Provides the two inner layers of DXPlatformScrollView. DXHorizontalScrollView scrolls
 * horizontally and reports its offset through MauiScrollX. It claims a drag only when horizontal
 * movement dominates and it can still scroll in that direction. DXScrollViewContentContainer does
 * no layout of its own: it measures by calling the owning scroll view's MauiMeasure with stored
 * size specs and arranges by calling MauiArrange with its bounds in cross-platform units.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Core.Internal.DXScrollViewHandler;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using AView = Android.Views.View;
namespace DevExpress.Maui.Core.Android.Internal {
    public class DXHorizontalScrollView : HorizontalScrollView {
        readonly Context context;
        /// <summary>
        /// These hold the last pointer position and the per-move deltas in pixels, and they are
        /// reset on each down event.
        /// </summary>
        float xDistance = 0.0f;
        float lastX = 0.0f;
        float yDistance = 0.0f;
        float lastY = 0.0f;
        Action<double> mauiScrollX;
        public Action<double> MauiScrollX { get => mauiScrollX; set => mauiScrollX = value; }
        /// <summary>
        /// A value of -1 means there is no pending horizontal offset; OnLayout applies any other
        /// value once and then resets it.
        /// </summary>
        int pendingScrollX = -1;
        public DXHorizontalScrollView(Context context) : base(context) {
            this.context = context;
        }
        public void SetContent(AView content) {
            // An Android view can have only one parent, so the content is removed from any
            // previous parent before it is added here as the single child.
            this.RemoveAllViews();
            if(content == null)
                return;
            if(content.Parent != null) {
                (content.Parent as ViewGroup).RemoveView(content);
            }
            this.AddView(content);
        }
        public override bool OnInterceptTouchEvent(MotionEvent ev) {
            switch(ev.Action) {
                case MotionEventActions.Down:
                lastX = ev.GetX();
                lastY = ev.GetY();
                xDistance = 0;
                yDistance = 0;
                break;
            }
            if (!base.OnInterceptTouchEvent(ev))
                return false;
            switch (ev.Action) {
                case MotionEventActions.Move:
                var curX = ev.GetX();
                xDistance = lastX - curX;
                lastX = curX;
                var curY = ev.GetY();
                yDistance = lastY - curY;
                lastY = curY;
                break;
            }
            // xDistance is the previous position minus the current one, so its sign is the scroll
            // direction; when the content is at its end in that direction, the drag is left to the
            // parent.
            if(!this.CanScrollHorizontally(Math.Sign(xDistance)))
                return false;
            // For example, a move from (100, 100) to (95, 70) gives xDistance 5 and yDistance 30,
            // so the vertical parent keeps the gesture.
            if (Math.Abs(yDistance) > Math.Abs(xDistance))
                return false;
            return true;
        }
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom) {
            base.OnLayout(changed, left, top, right, bottom);
            int width = right - left;
            int height = bottom - top;
            // Relies on a child at index 0, which DXPlatformScrollView supplies as the content
            // container; that child is stretched to at least the viewport size.
            AView child = GetChildAt(0);
            int childWidth = child.MeasuredWidth;
            int childHeight = child.MeasuredHeight;
            if (width > childWidth || height > childHeight) {
                width = Math.Max(width, childWidth);
                height = Math.Max(height, childHeight);
                child.Layout(0, 0, width, height);
            }
            if (pendingScrollX != -1) {
                this.ScrollX = pendingScrollX;
                pendingScrollX = -1;
            }
        }
        protected override void OnScrollChanged(int l, int t, int oldl, int oldt) {
            base.OnScrollChanged(l, t, oldl, oldt);
            // The left offset l is in pixels and is converted to device-independent units before
            // it is reported.
            MauiScrollX.Invoke(context.FromPixels(l));
        }
    }
    public class DXScrollViewContentContainer : ViewGroup {
        readonly Context context;
        /// <summary>
        /// DXPlatformScrollView.OnMeasure sets these before its base measure runs, and they are
        /// used in place of the specs passed to OnMeasure.
        /// </summary>
        public int WidthMeasureSpec { get; set; }
        public int HeightMeasureSpec { get; set; }
        DXPlatformScrollView PScrollView { get; }
        public DXScrollViewContentContainer(Context context, DXPlatformScrollView pScrollView) : base(context) {
            this.context = context;
            this.PScrollView = pScrollView;
        }
        public void SetContent(AView content) {
            RemoveAllViews();
            if(content == null)
                return;
            if(content.Parent != null){
                (content.Parent as ViewGroup).RemoveView(content);
            }
            AddView(content);
        }
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) {
            var widthConstraint = WidthMeasureSpec.ToDouble(context);
            var heightConstraint = HeightMeasureSpec.ToDouble(context);
            // Without a MauiMeasure handler the container measures as zero by zero. The returned
            // size is converted to pixels and truncated by the int cast, so 100.4 units at density
            // 2 gives 200.8 and then 200.
            var measure = PScrollView.MauiMeasure?.Invoke(widthConstraint, heightConstraint) ?? Microsoft.Maui.Graphics.Size.Zero;
            float width = context.ToPixels(measure.Width);
            float height = context.ToPixels(measure.Height);
            SetMeasuredDimension((int)width, (int)height);
        }
        protected override void OnLayout(bool changed, int l, int t, int r, int b) {
            // The bounds are converted from pixels to cross-platform units and handed to
            // MauiArrange; this method lays out no children itself.
            var crossPlatformRectangle = context.ToCrossPlatformRectInReferenceFrame(l, t, r, b);
            PScrollView.MauiArrange?.Invoke(crossPlatformRectangle);
        }
    }
}
