/*
 * Builds a two-axis scroll view by nesting a horizontal scroller inside a vertical one. This view
 * scrolls Y, the inner DXHorizontalScrollView scrolls X, and the DXScrollViewContentContainer
 * inside it hands measuring and arranging to the cross-platform layer through MauiMeasure and
 * MauiArrange. Scroll positions flow back out as device-independent values through MauiScrollY and
 * MauiScrollX. Gesture detectors are created only once a matching handler is assigned, and they
 * see touch events after normal dispatch; while a pinch is active, the pan and swipe detector gets
 * no events.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using AndroidX.Core.View;
using AndroidX.Core.Widget;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Core.Internal.DXScrollViewHandler;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Platform;
using AView = Android.Views.View;
using PointF = Android.Graphics.PointF;

namespace DevExpress.Maui.Core.Android.Internal;
public class DXPlatformScrollView : NestedScrollView, IPScrollView, IDXPanAndSwipeGestureOwner {
    readonly Context context;
    /// <summary>
    /// These hold the last pointer position and the per-move deltas, in pixels, which
    /// OnInterceptTouchEvent uses to decide which axis the finger is moving along.
    /// </summary>
    float yDistance = 0.0f;
    float lastY = 0.0f;
    float xDistance = 0.0f;
    float lastX = 0.0f;
    Func<Microsoft.Maui.Graphics.Size> mauiDesiredContentSize;
    Action<double> mauiScrollY;
    Func<double, double, Microsoft.Maui.Graphics.Size> mauiMeasure;
    Action<Microsoft.Maui.Graphics.Rect> mauiArrange;
    Action<double, Microsoft.Maui.Graphics.Point, GestureStatus> mauiPinch;
    Action<Microsoft.Maui.Graphics.Point, Microsoft.Maui.Graphics.Point, GestureStatus> mauiPan;
    Action<SwipeDirection> mauiSwipe;
    DXOnScaleGestureListener scaleGestureListener;
    ScaleGestureDetector scaleGestureDetector;
    DXGestureDetector gestureDetector;
    DXPanAndSwipeGestureListener gestureListener;
    DXHorizontalScrollView HScrollView { get; }
    DXScrollViewContentContainer ContentPresenter { get; }
    /// <summary>
    /// Each gesture setter calls UpdateGestureSubscription, so the detector for that gesture exists
    /// as soon as a handler is set.
    /// </summary>
    public Action<double, Microsoft.Maui.Graphics.Point, GestureStatus> MauiPinch {
        get { return mauiPinch; }
        set {
            mauiPinch = value;
            UpdateGestureSubscription();
        }
    }
    public Action<Microsoft.Maui.Graphics.Point, Microsoft.Maui.Graphics.Point, GestureStatus> MauiPan {
        get { return mauiPan; }
        set {
            mauiPan = value;
            UpdateGestureSubscription();
        }
    }
    public Action<SwipeDirection> MauiSwipe {
        get { return mauiSwipe; }
        set {
            mauiSwipe = value;
            UpdateGestureSubscription();
        }
    }
    public Func<double, double, Microsoft.Maui.Graphics.Size> MauiMeasure { get => mauiMeasure; set => mauiMeasure = value; }
    public Action<Microsoft.Maui.Graphics.Rect> MauiArrange { get => mauiArrange; set => mauiArrange = value; }
    public Func<Microsoft.Maui.Graphics.Size> MauiDesiredContentSize { get => mauiDesiredContentSize; set => mauiDesiredContentSize = value; }
    /// <summary>
    /// The horizontal offset lives on the inner scroller, so this property forwards to it instead
    /// of keeping its own field.
    /// </summary>
    public Action<double> MauiScrollX { get => HScrollView.MauiScrollX; set => HScrollView.MauiScrollX = value; }
    public Action<double> MauiScrollY { get => mauiScrollY; set => mauiScrollY = value; }
    /// <summary>
    /// Pairs the inner view's ScrollX with this view's ScrollY, both in pixels.
    /// </summary>
    public global::Android.Graphics.Point ContentOffset {
        get { return new global::Android.Graphics.Point(HScrollView.ScrollX, ScrollY); }
    }

    /// <summary>
    /// A value of -1 means there is no pending vertical offset; OnLayout applies any other value
    /// once and then resets it.
    /// </summary>
    int pendingScrollY = -1;
    /// <summary>
    /// Builds the fixed chain of this view, then HScrollView, then ContentPresenter; content is
    /// later placed only inside ContentPresenter.
    /// </summary>
    public DXPlatformScrollView(Context context) : base(context) {
        this.context = context;
        HScrollView = new DXHorizontalScrollView(context);
        ContentPresenter = new DXScrollViewContentContainer(context, this);
        HScrollView.AddView(ContentPresenter);
        this.AddView(HScrollView);
    }
    public void SetAllowBounceEffect(bool allowBounceEffect) {
        // IfContentScrolls shows the overscroll effect only when there is something to scroll, and
        // both axes get the same mode.
        OverScrollMode overScrollMode = allowBounceEffect ? OverScrollMode.IfContentScrolls : OverScrollMode.Never;
        OverScrollMode = overScrollMode;
        HScrollView.OverScrollMode = overScrollMode;
    }
    public override bool DispatchTouchEvent(MotionEvent e) {
        // Children see the event first. The detectors then see the same event, and their results
        // are OR-ed in, so any consumer marks it handled.
        bool result = base.DispatchTouchEvent(e);
        result |= scaleGestureDetector?.OnTouchEvent(e) ?? false;
        // During a pinch the event is claimed and withheld from the pan and swipe detector, so
        // two-finger movement is not also read as a fling.
        if(scaleGestureListener?.IsPinching ?? false)
            return true;
        result |= gestureDetector?.OnTouchEvent(e) ?? false;
        return result;
    }
    public void SetContent(AView content) {
        ContentPresenter.SetContent(content);
    }
    public void SetIsScrollBarVisible(bool visible) {
        HScrollView.HorizontalScrollBarEnabled = visible;
        this.VerticalScrollBarEnabled = visible;
    }
    /// <summary>
    /// The vertical part scrolls this view and the horizontal part scrolls the inner view, each
    /// with its other coordinate held at 0.
    /// </summary>
    public void ScrollTo(int x, int y, bool animated) {
        if(animated) {
            this.SmoothScrollTo(0, y);
            HScrollView.SmoothScrollTo(x, 0);
        } else {
            this.ScrollTo(0, y);
            HScrollView.ScrollTo(x, 0);
        }
    }
    public override void Draw(Canvas canvas) {
        // Clips to the canvas's current clip bounds before drawing. A Java NullPointerException
        // raised while drawing is caught and ignored, so it never leaves this method.
        try {
            if(canvas != null) {
                canvas.ClipRect(canvas.ClipBounds);
            }
            base.Draw(canvas);
        } catch(Java.Lang.NullPointerException) { }
    }
    public override bool OnInterceptTouchEvent(MotionEvent ev) {
        switch(ev.Action) {
            // A new gesture starts fresh: positions are recorded and deltas cleared before any
            // intercept decision.
            case MotionEventActions.Down:
            lastY = ev.GetY();
            yDistance = 0f;
            lastX = ev.GetX();
            xDistance = 0f;
            break;
        }
        // With no vertical offset and no room to scroll down, there is nothing to scroll
        // vertically, so touches are left to the children.
        if (this.ScrollY == 0 && !this.CanScrollVertically(1))
            return false;
        if (!base.OnInterceptTouchEvent(ev))
            return false;
        // Deltas are updated only for moves the base class would intercept; each delta is the
        // previous position minus the current one.
        switch (ev.Action) {
            case MotionEventActions.Move:
            var curY = ev.GetY();
            yDistance = lastY - curY;
            lastY = curY;
            var curX = ev.GetX();
            xDistance = lastX - curX;
            lastX = curX;
            break;
        }
        // For example, a move from (100, 100) to (80, 95) gives xDistance 20 and yDistance 5, so
        // horizontal motion dominates and the event is left to the inner horizontal scroller.
        if (Math.Abs(xDistance) > Math.Abs(yDistance))
            return false;
        return true;
    }
    protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) {
        // The container ignores the specs it is measured with and uses these stored ones instead,
        // so the content is measured against this view's own size constraints.
        ContentPresenter.WidthMeasureSpec = widthMeasureSpec;
        ContentPresenter.HeightMeasureSpec = heightMeasureSpec;
        base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
    }
    protected override void OnLayout(bool changed, int left, int top, int right, int bottom) {
        base.OnLayout(changed, left, top, right, bottom);
        int width = right - left;
        int height = bottom - top;
        int contentWidth = HScrollView.MeasuredWidth;
        int contentHeight = HScrollView.MeasuredHeight;
        // When the content is smaller than the viewport, the inner scroller is stretched to fill
        // it; a 1080 by 1920 viewport with 1080 by 800 content lays the inner view out at 1080 by
        // 1920.
        if(width > contentWidth || height > contentHeight) {
            width = Math.Max(width, contentWidth);
            height = Math.Max(height, contentHeight);
            HScrollView.Layout(0, 0, width, height);
        }
        if (pendingScrollY != -1) {
            this.ScrollY = pendingScrollY;
            pendingScrollY = -1;
        }
    }
    protected override void OnScrollChanged(int l, int t, int oldl, int oldt) {
        base.OnScrollChanged(l, t, oldl, oldt);
        // The new top offset t is in pixels and is converted to device-independent units; at
        // density 2.5, t = 500 is reported as 200.
        MauiScrollY.Invoke(context.FromPixels(t));
    }
    void UpdateGestureSubscription() {
        // Each detector is created once, on the first non-null handler, and kept afterward, so
        // clearing a handler does not remove it. Quick scale is turned on, so a
        // double-tap-and-drag also produces pinch callbacks.
        if(scaleGestureDetector == null && MauiPinch != null) {
            scaleGestureListener = new DXOnScaleGestureListener(context, this);
            scaleGestureDetector = new ScaleGestureDetector(context, scaleGestureListener);
            ScaleGestureDetectorCompat.SetQuickScaleEnabled(scaleGestureDetector, true);
        }
        if(gestureDetector == null) {
            // One pan-and-swipe listener serves both MauiPan and MauiSwipe.
            if(MauiPan != null || MauiSwipe != null) {
                gestureListener = new DXPanAndSwipeGestureListener(context, this);
                gestureDetector = new DXGestureDetector(context, gestureListener);
            }
        }
    }
}
