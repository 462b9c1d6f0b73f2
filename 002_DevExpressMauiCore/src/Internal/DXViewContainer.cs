/*
 * Hosts a MAUI VisualElement, built from a DataTemplate, inside an Android ViewGroup. The
 * element's container or platform view is detached from any old parent and added as the only
 * child. Android measure and layout passes become MAUI Measure and Arrange calls in
 * device-independent units. MeasureInvalidated from the element triggers a new Android layout. A
 * ripple can be drawn on touch, either over or under the content depending on
 * RippleEffectPosition. Dispose unhooks the event, disconnects the element's handler and detaches
 * both views.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Microsoft.Maui;
using System;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Platform;
using DevExpress.Maui.Core.Android.Internal;
using Microsoft.Maui.Handlers;
using Android.Graphics;
using DevExpress.Maui.Core.Internal;

namespace DevExpress.Maui.Core.Internal {
    public class DXViewContainer : DiagnosticViewGroup {
        DevExpress.Maui.Core.Android.Internal.RippleEffect rippleEffect = null;
        bool useRippleEffect = false;
        global::Android.Graphics.Color rippleColor = default;
        RippleEffectPosition rippleEffectPosition = default;

        public DXViewContainer(Context context, VisualElement view, DataTemplate template) : base(context) {
            // Uses the parent's MAUI context when the view has a parent, else the view's own.
            var child = view.ToHandler(ViewHelper.GetMauiContext(view.Parent ?? view));

            Template = template;
            // When the handler wraps its platform view in a container view, the container is
            // hosted so the wrapping is kept.
            PlatformView = child.ContainerView ?? child.PlatformView;
            Element = view;
            MauiView = Element;
            // An Android view can have only one parent, so it is detached before AddView.
            PlatformView.RemoveFromParent();
            AddView(PlatformView);
            Element.MeasureInvalidated += ElementMeasureInvalidated;
        }
        internal DataTemplate Template { get; private set; }
        /// <summary>
        /// An Alpha of zero counts as hidden, and measure and layout then skip the MAUI element.
        /// </summary>
        internal bool IsVisible => Alpha > 0;
        internal VisualElement Element { get; private set; }
        internal global::Android.Views.View PlatformView { get; private set; }
        internal bool UseRippleEffect {
            get { return useRippleEffect; }
            set {
                // Setting the same value again does nothing, so the effect is never created twice
                // and never disposed when absent.
                if(useRippleEffect == value)
                    return;
                useRippleEffect = value;
                // Turning the ripple off disposes the effect. Turning it on creates a new one,
                // applies the stored color and redraws.
                if(!useRippleEffect) {
                    rippleEffect.Dispose();
                    rippleEffect = null;
                    return;
                }
                rippleEffect = new DevExpress.Maui.Core.Android.Internal.RippleEffect(this);
                UpdateRippleColor();
                Invalidate();
            }
        }
        internal global::Android.Graphics.Color RippleColor {
            get { return rippleColor; }
            set {
                // The color is stored even when no ripple exists, so a later enable picks it up.
                rippleColor = value;
                UpdateRippleColor();
            }
        }
        internal RippleEffectPosition RippleEffectPosition {
            get { return rippleEffectPosition; }
            set {
                rippleEffectPosition = value;
            }
        }
        IView MauiView { get; }

        public override bool OnTouchEvent(MotionEvent e) {
            // The ripple shows at the touch point on down and hides on up or cancel. The event
            // always reaches the base class, so normal click handling still runs.
            if(!UseRippleEffect || !Clickable)
                return base.OnTouchEvent(e);
            switch(e.Action) {
                case MotionEventActions.Down:
                    rippleEffect?.ShowRippleLayer(e.GetX(), e.GetY());
                    break;
                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    rippleEffect?.HideRippleLayer();
                    break;

            }
            return base.OnTouchEvent(e);
        }
        public override void InvalidateDrawable(global::Android.Graphics.Drawables.Drawable drawable) {
            base.InvalidateDrawable(drawable);
            // Redraws the container as well, so the ripple drawn in OnDraw or OnDrawForeground is
            // refreshed.
            Invalidate();
        }

        public override void OnDrawForeground(global::Android.Graphics.Canvas canvas) {
            base.OnDrawForeground(canvas);
            // In Foreground position the ripple is drawn over the children.
            if(UseRippleEffect && RippleEffectPosition == RippleEffectPosition.Foreground) {
                rippleEffect.Draw(canvas);
            }
        }
        public void ShowRippleLayer(float x, float y) {
            rippleEffect?.ShowRippleLayer(x, y);
        }
        public void HideRippleLayer() {
            rippleEffect?.HideRippleLayer();
        }
        protected override void OnDraw(Canvas canvas) {
            base.OnDraw(canvas);
            // In Background position the ripple is drawn under the children.
            if(UseRippleEffect && RippleEffectPosition == RippleEffectPosition.Background) {
                rippleEffect.Draw(canvas);
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) {
            if(!IsVisible) {
                // A hidden container takes the full offered sizes without measuring the element.
                SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));

                return;
            }

            MeasureSpecMode widthMode = MeasureSpec.GetMode(widthMeasureSpec);
            MeasureSpecMode heightMode = MeasureSpec.GetMode(heightMeasureSpec);

            // Unspecified mode has no limit and is passed to MAUI as infinity; other sizes are
            // converted from pixels.
            var width = widthMode == MeasureSpecMode.Unspecified ? double.PositiveInfinity : Context.FromPixels(MeasureSpec.GetSize(widthMeasureSpec));
            var height = heightMode == MeasureSpecMode.Unspecified ? double.PositiveInfinity : Context.FromPixels(MeasureSpec.GetSize(heightMeasureSpec));

            var measure = ((IView)Element)?.Measure(width, height) ?? Microsoft.Maui.Graphics.Size.Zero;

            var platformWidth = CalculateSize(widthMode, width, measure.Width);
            var platformHeight = CalculateSize(heightMode, height, measure.Height);

            CheckLayoutLoop(platformWidth, platformHeight);
            SetMeasuredDimension(platformWidth, platformHeight);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b) {
            if(!IsVisible) {
                return;
            }
            // Android's pixel bounds are turned into a MAUI rectangle before arranging the
            // element.
            var crossPlatformRectangle = Context.ToCrossPlatformRectInReferenceFrame(l, t, r, b);
            ((IView)Element)?.Arrange(crossPlatformRectangle);
        }

        protected override void Dispose(bool disposing) {
            if(disposing) {
                // The event is unhooked first, so a late invalidation cannot request layout on a
                // container being torn down.
                Element.MeasureInvalidated -= ElementMeasureInvalidated;
                if(rippleEffect != null) {
                    rippleEffect.Dispose();
                    rippleEffect = null;
                }

                PlatformView.RemoveFromParent();

                // The element is detached from its MAUI parent before its handler is disconnected.
                Element.Parent = null;

                Element.Handler?.DisconnectHandler();
                this.RemoveFromParent();

                Element = null;
                Template = null;
                PlatformView = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Maps a MAUI size back to pixels by spec mode. AtMost caps the measured size at the
        /// offer, Unspecified uses the measured size and Exactly uses the offer. For example, at
        /// density 2 with AtMost, 100 offered and 130 measured gives 100, which is 200 px. The
        /// result is truncated to an int.
        /// </summary>
        int CalculateSize(MeasureSpecMode specMode, double availableSize, double measuredSize) {
            double ret;

            switch(specMode) {
                case MeasureSpecMode.AtMost:
                    ret = Math.Min(measuredSize, availableSize);
                    break;
                case MeasureSpecMode.Unspecified:
                    ret = measuredSize;
                    break;
                case MeasureSpecMode.Exactly:
                    ret = availableSize;
                    break;
                default:
                    ret = 0;
                    break;
            }

            return (int)this.Context.ToPixels(ret);
        }

        /// <summary>
        /// Requests an Android layout unless one is already running. Once the container is
        /// disposed, the handler instead unsubscribes itself from the sender.
        /// </summary>
        void ElementMeasureInvalidated(object sender, EventArgs e) {
            if(!this.IsDisposed()) {
                if(!IsInLayout)
                    this.RequestLayout();
            } else {
                if(sender is VisualElement view)
                    view.MeasureInvalidated -= ElementMeasureInvalidated;
            }
        }

        void UpdateRippleColor() {
            if(rippleEffect != null)
                rippleEffect.RippleColor = RippleColor;
        }
    }
}
