/*
 * Android ViewGroup that hands measure and arrange to MAUI callbacks and draws its own rounded
 * background, border and optional ripple. Sizes cross between Android pixels and MAUI
 * device-independent units in both directions. Property changes only set flags or invalidate; the
 * next DispatchDraw rebuilds the Background drawable before children draw and clips them to the
 * area inside the border. BorderDrawable and BackgroundBrushDrawable call back into the owner's
 * DrawBackground and DrawClip, so every drawing path reads the same BorderThickness and
 * CornerRadius. Touches raise the pressed/released callbacks directly and reach tap, long-press,
 * double-tap, pan and swipe through a gesture detector created on demand.
 */
namespace DevExpress.Maui.Core.Android.Internal;
using System;
using Microsoft.Maui.Platform;
using AColor = global::Android.Graphics.Color;
using APath = global::Android.Graphics.Path;
using APointF = global::Android.Graphics.PointF;
using ARect = global::Android.Graphics.Rect;
using ARectF = global::Android.Graphics.RectF;
using Point = Microsoft.Maui.Graphics.Point;

public class PView : DevExpress.Maui.Core.Internal.DiagnosticViewGroup, DevExpress.Maui.Core.Internal.DXViewBaseHandler.IPView, DevExpress.Maui.Core.Internal.IDXPanAndSwipeGestureOwner {
    bool isClippedToBounds = true;
    AColor borderColor;
    AColor rippleColor;
    DevExpress.Maui.Core.Internal.DXBrushConnector.ColorOrBrush backgroundBrush = DevExpress.Maui.Core.Internal.DXBrushConnector.ColorOrBrush.Empty;
    Microsoft.Maui.Thickness borderThickness;
    Microsoft.Maui.CornerRadius cornerRadius;
    bool useRippleEffect;
    RippleEffectPosition rippleEffectPosition;
    /// <summary>
    /// Starts true so the first DispatchDraw builds the Background drawable.
    /// </summary>
    bool invalidateBackgroundLayer = true;
    Action<Point> mauiTap;
    Action<Point> mauiLongTap;
    Action<Point> mauiDoubleTap;
    Action<Point> mauiTapPressed;
    Action<Point> mauiTapReleased;
    Action<Point, Point, Microsoft.Maui.GestureStatus> mauiPan;
    Action<Microsoft.Maui.SwipeDirection> mauiSwipe;
    GestureListener gestureListener;
    DXGestureDetector gestureDetector;
    /// <summary>
    /// Fixed at construction. When false, the view never claims touch streams for its own handlers
    /// and never creates a ripple.
    /// </summary>
    readonly bool userInteractionEnabled;
    RippleEffect rippleEffect;
    /// <summary>
    /// Set when clipping is turned off, so the parent's child clipping is switched off once a
    /// Parent exists.
    /// </summary>
    bool invalidateParent;

    /// <summary>
    /// Takes the available width and height in device-independent units and returns the desired
    /// size in the same units.
    /// </summary>
    public Func<double, double, Microsoft.Maui.Graphics.Size> MauiMeasure { get; set; }
    public Action<Microsoft.Maui.Graphics.Rect> MauiArrange { get; set; }
    /// <summary>
    /// Each gesture setter stores the handler and then checks whether the gesture detector must be
    /// created.
    /// </summary>
    public Action<Point> MauiTap {
        get => mauiTap;
        set {
            mauiTap = value;
            UpdateGestureSubscription();
        }
    }
    public Action<Point> MauiLongTap {
        get => mauiLongTap;
        set {
            mauiLongTap = value;
            UpdateGestureSubscription();
        }
    }
    public Action<Point> MauiDoubleTap {
        get => mauiDoubleTap;
        set {
            mauiDoubleTap = value;
            UpdateGestureSubscription();
        }
    }
    public Action<Point> MauiTapPressed {
        get => mauiTapPressed;
        set {
            mauiTapPressed = value;
            UpdateGestureSubscription();
        }
    }
    public Action<Point> MauiTapReleased {
        get => mauiTapReleased;
        set {
            mauiTapReleased = value;
            UpdateGestureSubscription();
        }
    }
    public Action<Point, Point, Microsoft.Maui.GestureStatus> MauiPan {
        get => mauiPan;
        set {
            mauiPan = value;
            UpdateGestureSubscription();
        }
    }
    public Action<Microsoft.Maui.SwipeDirection> MauiSwipe {
        get => mauiSwipe;
        set {
            mauiSwipe = value;
            UpdateGestureSubscription();
        }
    }
    public bool IsClippedToBounds { get => isClippedToBounds; set => DevExpress.Maui.Core.Internal.SetPropertyHelper.Set(ref isClippedToBounds, value, OnIsClippedToBoundsChanged); }
    public AColor BorderColor { get => borderColor; set => DevExpress.Maui.Core.Internal.SetPropertyHelper.Set(ref borderColor, value, InvalidateBackgroundDrawable); }
    public AColor RippleColor { get => rippleColor; set => DevExpress.Maui.Core.Internal.SetPropertyHelper.Set(ref rippleColor, value, UpdateRippleColor); }
    public Microsoft.Maui.Thickness BorderThickness { get => borderThickness; set => DevExpress.Maui.Core.Internal.SetPropertyHelper.Set(ref borderThickness, DevExpress.Maui.Core.Internal.MauiExtensions.Max(value, 0d), InvalidateBackgroundDrawable); }
    public Microsoft.Maui.CornerRadius CornerRadius { get => cornerRadius; set => DevExpress.Maui.Core.Internal.SetPropertyHelper.Set(ref cornerRadius, DevExpress.Maui.Core.Internal.MauiExtensions.Max(value, 0d), InvalidateBackgroundDrawable); }
    public DevExpress.Maui.Core.Internal.DXBrushConnector.ColorOrBrush BackgroundBrush {
        get => backgroundBrush;
        set => DevExpress.Maui.Core.Internal.SetPropertyHelper.Set(ref backgroundBrush, value, OnActualBackgroundChanged);
    }
    /// <summary>
    /// A null MAUI color becomes default(AColor), so a cleared ripple or border color has no
    /// visible color.
    /// </summary>
    Microsoft.Maui.Graphics.Color DevExpress.Maui.Core.Internal.DXViewBaseHandler.IPView.RippleColor { set { RippleColor = value?.ToPlatform() ?? default(AColor); } }
    Microsoft.Maui.Graphics.Color DevExpress.Maui.Core.Internal.DXViewBaseHandler.IPView.BorderColor { set { BorderColor = value?.ToPlatform() ?? default(AColor); } }
    public bool UseRippleEffect { get => useRippleEffect; set => DevExpress.Maui.Core.Internal.SetPropertyHelper.Set(ref useRippleEffect, value, UpdateUseRippleEffect); }
    public RippleEffectPosition RippleEffectPosition { get => rippleEffectPosition; set => DevExpress.Maui.Core.Internal.SetPropertyHelper.Set(ref rippleEffectPosition, value, UpdateRippleEffectPosition); }
    public global::Android.Content.Context Context { get; private set; }

    public PView(global::Android.Content.Context context, bool userInteractionEnabled) : base(context) {
        Context = context;
        this.userInteractionEnabled = userInteractionEnabled;
    }

    /// <summary>
    /// Modes are taken from the raw specs, because the converted sizes no longer carry them.
    /// </summary>
    protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) {
        UpdateParentClipToBounds();
        var pWidth = widthMeasureSpec.ToDouble(Context);
        var pHeight = heightMeasureSpec.ToDouble(Context);
        var widthMode = global::Android.Views.View.MeasureSpec.GetMode(widthMeasureSpec);
        var heightMode = global::Android.Views.View.MeasureSpec.GetMode(heightMeasureSpec);
        var desiredSize = MauiMeasure?.Invoke(pWidth, pHeight) ?? Microsoft.Maui.Graphics.Size.Zero;
        // Exactly uses the size the parent imposes. Other modes use MAUI's answer. At density 2
        // with an AtMost spec of 300px, MauiMeasure gets 150. If it returns 100, the width becomes
        // 200px unless MinimumWidth is larger.
        double w = (widthMode == global::Android.Views.MeasureSpecMode.Exactly) ? pWidth : desiredSize.Width;
        double h = (heightMode == global::Android.Views.MeasureSpecMode.Exactly) ? pHeight : desiredSize.Height;
        var finalWidth = (int)Math.Max(MinimumWidth, Context.ToPixels(w));
        var finalHeight = (int)Math.Max(MinimumHeight, Context.ToPixels(h));
        CheckLayoutLoop(finalWidth, finalHeight);
        SetMeasuredDimension(finalWidth, finalHeight);
    }

    protected override void OnLayout(bool changed, int l, int t, int r, int b) {
        // Android pixel edges are turned into a MAUI rect before arranging the children.
        var bounds = Context.ToCrossPlatformRectInReferenceFrame(l, t, r, b);
        MauiArrange?.Invoke(bounds);
    }

    protected override void DispatchDraw(global::Android.Graphics.Canvas canvas) {
        // Runs before clipping so the clip uses the bounds of the current Background.
        UpdateBackgroundLayer();
        if(IsClippedToBounds && Background != null)
            DrawClip(canvas, Background.Bounds);
        base.DispatchDraw(canvas);
    }

    /// <summary>
    /// The base call runs first so children still receive the event. Returning true when this view
    /// has handlers makes Android keep sending it the rest of the gesture, even if no child
    /// consumed the down event.
    /// </summary>
    public override bool DispatchTouchEvent(global::Android.Views.MotionEvent e) {
        var baseDispatched = base.DispatchTouchEvent(e);
        var hasTouchHandlers = MauiTap != null ||
            MauiTapPressed != null ||
            MauiTapReleased != null ||
            MauiLongTap != null ||
            MauiDoubleTap != null ||
            MauiPan != null ||
            MauiSwipe != null;
        return baseDispatched || (userInteractionEnabled && hasTouchHandlers);
    }

    public override bool OnTouchEvent(global::Android.Views.MotionEvent e) {
        var touch = Context.ToMauiPosition(e);
        // Pressed and released fire here for every down and up or cancel, independent of the
        // gesture detector. That is why those two handlers do not cause the detector to be
        // created.
        switch(e.Action) {
            case global::Android.Views.MotionEventActions.Down:
                MauiTapPressed?.Invoke(touch);
                if(UseRippleEffect)
                    ShowRippleLayer(touch);
                break;
            case global::Android.Views.MotionEventActions.Cancel:
            case global::Android.Views.MotionEventActions.Up:
                MauiTapReleased?.Invoke(touch);
                if(UseRippleEffect)
                    HideRippleLayer();
                break;
        }
        // The non-short-circuit | makes base.OnTouchEvent run even when the detector already
        // handled the event.
        return (gestureDetector?.OnTouchEvent(e) ?? false) | base.OnTouchEvent(e);
    }

    public void ShowRippleLayer(Point touch) {
        rippleEffect?.ShowRippleLayer(Context.ToPixels(touch.X), Context.ToPixels(touch.Y));
    }
    public void ShowRippleLayer() {
        rippleEffect?.ShowRippleLayer();
    }
    public void HideRippleLayer() {
        rippleEffect?.HideRippleLayer();
    }

    /// <summary>
    /// The ripple drawable's callback is this view, so its animation frames arrive here.
    /// Invalidating the whole view also repaints a ripple drawn in the foreground.
    /// </summary>
    public override void InvalidateDrawable(global::Android.Graphics.Drawables.Drawable drawable) {
        base.InvalidateDrawable(drawable);
        Invalidate();
    }

    /// <summary>
    /// A ripple placed in the foreground is drawn over the children. A ripple placed in the
    /// background is drawn by BorderDrawable instead.
    /// </summary>
    public override void OnDrawForeground(global::Android.Graphics.Canvas canvas) {
        base.OnDrawForeground(canvas);
        if(UseRippleEffect && RippleEffectPosition == DevExpress.Maui.Core.RippleEffectPosition.Foreground)
            rippleEffect?.Draw(canvas);
    }

    /// <summary>
    /// The detector is created once, on the first tap, long-press, double-tap, pan or swipe
    /// handler, and is not removed when those handlers are cleared later.
    /// </summary>
    void UpdateGestureSubscription() {
        if(gestureDetector != null)
            return;
        if(MauiTap != null ||
            MauiLongTap != null ||
            MauiDoubleTap != null ||
            MauiPan != null ||
            MauiSwipe != null) {
            gestureListener = new GestureListener(this);
            gestureDetector = new DXGestureDetector(Context, gestureListener);
        }
    }

    /// <summary>
    /// Clips to the rounded rectangle inside the border, so content never covers the border or the
    /// rounded corners.
    /// </summary>
    void DrawClip(global::Android.Graphics.Canvas canvas, ARect bounds) {
        var path = new APath();
        AddInnerRect(path, bounds, true);
        canvas.ClipPath(path);
    }

    void DrawBackground(global::Android.Graphics.Canvas canvas, ARect bounds) {
        // A solid color is filled here. A brush is painted by the separate BackgroundBrushDrawable
        // layer.
        if(!BackgroundBrush.IsBrush) {
            var paint = new global::Android.Graphics.Paint() { Color = BackgroundBrush.ToPlatformColor() };
            paint.SetStyle(global::Android.Graphics.Paint.Style.Fill);
            paint.AntiAlias = true;
            var path = new APath();
            AddInnerRect(path, bounds, true);
            canvas.DrawPath(path, paint);
        }
        // The outer path is clockwise and the inner one counter-clockwise. Under Android's default
        // non-zero winding fill, the area where they overlap cancels out, leaving only the border
        // ring.
        if(BorderThickness.HorizontalThickness > 0 || BorderThickness.VerticalThickness > 0) {
            var paint = new global::Android.Graphics.Paint() { Color = BorderColor };
            paint.SetStyle(global::Android.Graphics.Paint.Style.Fill);
            paint.AntiAlias = true;
            var path = new global::Android.Graphics.Path();
            AddOuterRect(path, bounds, true);
            AddInnerRect(path, bounds, false);
            canvas.DrawPath(path, paint);
        }
        if(UseRippleEffect && RippleEffectPosition == DevExpress.Maui.Core.RippleEffectPosition.Background) {
            // With a solid background this clip keeps the ripple inside the border and corners.
            if(!BackgroundBrush.IsBrush)
                DrawClip(canvas, bounds);
            rippleEffect?.Draw(canvas);
        }
    }

    void AddOuterRect(APath path, ARect bounds, bool clockwise) {
        var (rTopLeft, rTopRight, rBottomLeft, rBottomRight) = Context.ToPixelsCornerRadius(CornerRadius);
        // Android expects x/y radius pairs in the order top-left, top-right, bottom-right,
        // bottom-left, so each corner radius is repeated.
        path.AddRoundRect(new ARectF(0, 0, bounds.Width(), bounds.Height()),
            new float[] { rTopLeft, rTopLeft, rTopRight, rTopRight, rBottomRight, rBottomRight, rBottomLeft, rBottomLeft },
            clockwise ? APath.Direction.Cw : APath.Direction.Ccw);
    }
    void AddInnerRect(APath path, ARect bounds, bool clockwise) {
        var (rl, rt, rr, rb) = Context.ToPixelsThickness(BorderThickness);
        var (rTopLeft, rTopRight, rBottomLeft, rBottomRight) = Context.ToPixelsCornerRadius(CornerRadius);
        // The inner rect is inset by the border on each side. The right and bottom edges are
        // clamped so the rect cannot invert when borders are wider than the view. Each inner
        // radius is the outer radius minus the adjacent border, floored at 0. With a 10px top-left
        // radius, a 4px left border and a 2px top border, the inner top-left radii are (6, 8).
        path.AddRoundRect(new ARectF(rl, rt, Math.Max(rl, bounds.Width() - rr), Math.Max(rt, bounds.Height() - rb)),
            new float[] { (float)Math.Max(0, rTopLeft - rl), (float)Math.Max(0, rTopLeft - rt), (float)Math.Max(0, rTopRight - rr), (float)Math.Max(0, rTopRight - rt), (float)Math.Max(0, rBottomRight - rr), (float)Math.Max(0, rBottomRight - rb), (float)Math.Max(0, rBottomLeft - rl), (float)Math.Max(0, rBottomLeft - rb) },
            clockwise ? APath.Direction.Cw : APath.Direction.Ccw);
    }
    void OnActualBackgroundChanged(DevExpress.Maui.Core.Internal.DXBrushConnector.ColorOrBrush ov, DevExpress.Maui.Core.Internal.DXBrushConnector.ColorOrBrush nv) {
        InvalidateBackgroundDrawable();
        // A redraw is enough for color-to-color changes. Whenever a brush is involved, the layer
        // set must be rebuilt, because the brush drawable is created from the current
        // BackgroundBrush.
        if(ov.IsBrush || nv.IsBrush)
            InvalidateBackgroundLayer();
    }

    void OnIsClippedToBoundsChanged() {
        // Turning clipping off lets children overflow this view, and marks the parent so the
        // overflow is not clipped there either.
        if(!IsClippedToBounds)
            SetClipChildren(false);
        InvalidateParentClipToBounds();
        UpdateParentClipToBounds();
        InvalidateBackgroundDrawable();
        InvalidateBackgroundLayer();
    }
    void UpdateUseRippleEffect() {
        // Any existing ripple is disposed here, which also detaches its drawable callback.
        if(!UseRippleEffect || !userInteractionEnabled) {
            rippleEffect?.Dispose();
            rippleEffect = null;
            return;
        }
        // A new RippleEffect starts with a transparent color, so the current RippleColor is pushed
        // to it right away.
        rippleEffect = new RippleEffect(this);
        UpdateRippleColor();
        UpdateRippleEffectPosition();
        InvalidateBackgroundLayer();
    }
    void UpdateRippleColor() {
        if(rippleEffect == null)
            return;
        rippleEffect.RippleColor = RippleColor;
    }
    void UpdateRippleEffectPosition() {
        if(!UseRippleEffect)
            return;
        // The position decides whether BorderDrawable draws the ripple, so the background layer is
        // rebuilt.
        InvalidateBackgroundLayer();
    }

    void InvalidateBackgroundDrawable() {
        if(Background != null)
            InvalidateDrawable(Background);
    }
    /// <summary>
    /// Only sets a flag and invalidates. The rebuild is deferred to the next DispatchDraw.
    /// </summary>
    void InvalidateBackgroundLayer() {
        invalidateBackgroundLayer = true;
        Invalidate();
    }
    void UpdateBackgroundLayer() {
        if(!invalidateBackgroundLayer)
            return;
        // BorderDrawable alone handles a solid background: fill, border and background ripple.
        // With a brush it becomes the bottom layer, and the brush layer above it is clipped to the
        // inner rect.
        BorderDrawable borderDrawable = new BorderDrawable(this);
        invalidateBackgroundLayer = false;
        if(!BackgroundBrush.IsBrush) {
            Background = borderDrawable;
            return;
        }
        var brushDrawable = BackgroundBrush.ToPlatformBrush(Context);
        BackgroundBrushDrawable backgroundDrawable = new BackgroundBrushDrawable(this, new global::Android.Graphics.Drawables.Drawable[] { brushDrawable });
        var layerDrawable = new global::Android.Graphics.Drawables.LayerDrawable(new global::Android.Graphics.Drawables.Drawable[] { borderDrawable, backgroundDrawable });
        Background = layerDrawable;
    }

    void InvalidateParentClipToBounds() {
        if(!IsClippedToBounds)
            invalidateParent = true;
    }
    void UpdateParentClipToBounds() {
        // Deferred until a Parent is attached. OnMeasure retries this on every pass.
        if(!invalidateParent || Parent == null)
            return;
        invalidateParent = false;
        if(Parent is global::Android.Views.ViewGroup g)
            g.SetClipChildren(false);
    }

    /// <summary>
    /// Explicit IPView members map the handler's child operations onto the ViewGroup child API.
    /// </summary>
    void DevExpress.Maui.Core.Internal.DXViewBaseHandler.IPView.AddChild(global::Android.Views.View child, int index) {
        AddView(child, index);
    }
    int DevExpress.Maui.Core.Internal.DXViewBaseHandler.IPView.IndexOfChild(global::Android.Views.View child) {
        return IndexOfChild(child);
    }
    void DevExpress.Maui.Core.Internal.DXViewBaseHandler.IPView.RemoveChildAt(int index) {
        RemoveViewAt(index);
    }
    void DevExpress.Maui.Core.Internal.DXViewBaseHandler.IPView.RemoveChild(global::Android.Views.View child) {
        RemoveView(child);
    }
    void DevExpress.Maui.Core.Internal.DXViewBaseHandler.IPView.ClearChildren() {
        RemoveAllViews();
    }

    /// <summary>
    /// Clips the canvas to the inner rounded rect before painting the brush layers, so a brush
    /// never covers the border.
    /// </summary>
    class BackgroundBrushDrawable : global::Android.Graphics.Drawables.LayerDrawable {
        readonly PView owner;
        public BackgroundBrushDrawable(PView owner, global::Android.Graphics.Drawables.Drawable[] layers) : base(layers) {
            this.owner = owner;
        }
        public override void Draw(global::Android.Graphics.Canvas canvas) {
            owner.DrawClip(canvas, Bounds);
            base.Draw(canvas);
        }
    }
    /// <summary>
    /// A ColorDrawable whose drawing is extended by the owner's DrawBackground, using the bounds
    /// Android assigned to the drawable.
    /// </summary>
    class BorderDrawable : global::Android.Graphics.Drawables.ColorDrawable {
        readonly PView owner;
        public BorderDrawable(PView owner) {
            this.owner = owner;
        }
        public override void Draw(global::Android.Graphics.Canvas canvas) {
            base.Draw(canvas);
            owner.DrawBackground(canvas, Bounds);
        }
    }

    /// <summary>
    /// Forwards single tap, long press and double tap as MAUI points in device-independent units.
    /// The base class receives the view as its owner as well as the context.
    /// </summary>
    class GestureListener : DXPanAndSwipeGestureListener {
        readonly PView owner;
        public GestureListener(PView owner) : base(owner.Context, owner) {
            this.owner = owner;
        }

        public override bool OnSingleTapUp(global::Android.Views.MotionEvent e) {
            owner.MauiTap?.Invoke(owner.Context.ToMauiPosition(e));
            return base.OnSingleTapUp(e);
        }

        public override void OnLongPress(global::Android.Views.MotionEvent e) {
            owner.MauiLongTap?.Invoke(owner.Context.ToMauiPosition(e));
            base.OnLongPress(e);
        }

        public override bool OnDoubleTap(global::Android.Views.MotionEvent e) {
            owner.MauiDoubleTap?.Invoke(owner.Context.ToMauiPosition(e));
            return base.OnDoubleTap(e);
        }
    }
}
