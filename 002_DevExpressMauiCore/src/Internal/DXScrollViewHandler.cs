/*
 * Connects a DXScrollView to an Android DXPlatformScrollView. Property mappers push the content,
 * scroll bar visibility and bounce setting to the platform view. The ScrollTo command converts
 * offsets to pixels before scrolling. Each time a different virtual view is attached, the platform
 * view gets delegates back into it for measuring, arranging, reporting scroll offsets and desired
 * content size. It also gets pan, pinch and swipe callbacks, but only for gestures that have
 * subscribers. Disconnecting sets every one of these delegates back to null.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Microsoft.Maui.Graphics;
using Microsoft.Maui;
using System;
using Microsoft.Maui.Handlers;

using View = Android.Views.View;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Controls;
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Android.Internal;

namespace DevExpress.Maui.Core.Internal {
    public class DXScrollViewHandler : DevExpress.Maui.Core.Android.Internal.DXViewHandler<DXScrollView, DXPlatformScrollView>, IDXScrollViewHandler {
        /// <summary>
        /// Built on DXViewMapper, so base view properties still map; each added entry calls the
        /// matching explicit interface method.
        /// </summary>
        static readonly PropertyMapper<DXScrollView, IDXScrollViewHandler> DXScrollViewMapper = new PropertyMapper<DXScrollView, IDXScrollViewHandler>(DXViewMapper) {
            [nameof(DXScrollView.Content)] = (handler, _) => handler.MapContent(),
            [nameof(DXScrollView.IsScrollBarVisible)] = (handler, _) => handler.MapIsScrollBarVisible(),
            [nameof(DXScrollView.AllowBounceEffect)] = (handler, _) => handler.MapAllowBounceEffect()
        };

        static readonly CommandMapper<DXScrollView, IDXScrollViewHandler> CommandMapper = new CommandMapper<DXScrollView, IDXScrollViewHandler>(ViewCommandMapper) {
            [nameof(IDXScrollViewHandler.ScrollTo)] = (handler, _, args) => {
                // Any argument that is not a ScrollToRequest is ignored.
                if(args is DXScrollView.ScrollToRequest request)
                    handler.MapScrollTo(request.HorizontalOffset, request.VerticalOffset, request.Animated);
            }
        };

        protected override DXPlatformScrollView CreateNativeView() => new DXPlatformScrollView(Context);
        void IDXScrollViewHandler.MapContent() {
            if(PlatformView.IsDisposed())
                return;
            var content = VirtualView.Content;
            // The content gets a handler under its own MAUI context, and that handler's platform
            // view becomes the scroll content; null content passes null.
            PlatformView?.SetContent(content?.ToHandler(ViewHelper.GetMauiContext(content)).PlatformView);
        }
        void IDXScrollViewHandler.MapIsScrollBarVisible() {
            if(PlatformView.IsDisposed())
                return;
            PlatformView.SetIsScrollBarVisible(VirtualView.IsScrollBarVisible);
        }
        void IDXScrollViewHandler.MapScrollTo(double x, double y, bool animated) {
            if(PlatformView.IsDisposed())
                return;
            // Offsets arrive in device-independent units. At a density of 2.5, x = 10.3 becomes
            // 25.75 pixels, which rounds to 26.
            PlatformView?.ScrollTo((int)Math.Round(Context.ToPixels(x)), (int)Math.Round(Context.ToPixels(y)), animated);
        }
        void IDXScrollViewHandler.MapAllowBounceEffect() {
            if(PlatformView.IsDisposed())
                return;
            PlatformView.SetAllowBounceEffect(VirtualView.AllowBounceEffect);
        }

        public DXScrollViewHandler() : base(DXScrollViewMapper, CommandMapper) {
        }

        public IPScrollView PScrollView => PlatformView;

        /// <summary>
        /// Re-reads the virtual view's subscriber flags and reassigns the gesture delegates on the
        /// platform view.
        /// </summary>
        public void UpdateGestureSubscription() {
            UpdateGestureSubscription(PScrollView, VirtualView);
        }

        public override sealed void SetVirtualView(IView view) {
            IElement previousVirtualView = (this as IElementHandler).VirtualView;
            base.SetVirtualView(view);
            var newValue = VirtualView;

            // Delegates are rewired only when the virtual view changes. Each lambda captures the
            // new view, so callbacks from the platform view reach the current virtual view.
            if (previousVirtualView != newValue)
            {
                var pScrollView = PScrollView;

                pScrollView.MauiMeasure = (w, h) => newValue.MainMeasure(w, h);
                pScrollView.MauiArrange = (r) => { newValue.MainArrange(r); };
                pScrollView.MauiScrollX = (x) => { newValue.SetScrollX(x); };
                pScrollView.MauiScrollY = (y) => { newValue.SetScrollY(y); };
                pScrollView.MauiDesiredContentSize = () => { return newValue.DesiredContentSize; };

                UpdateGestureSubscription(pScrollView, newValue);
            }
        }

        /// <summary>
        /// Clearing every delegate drops the platform view's references to the virtual view before
        /// the base disconnect runs.
        /// </summary>
        protected override sealed void DisconnectHandler(DXPlatformScrollView platformView) {
            platformView.MauiMeasure = null;
            platformView.MauiArrange = null;
            platformView.MauiDesiredContentSize = null;
            platformView.MauiScrollX = null;
            platformView.MauiScrollY = null;

            platformView.MauiPan = null;
            platformView.MauiSwipe = null;
            platformView.MauiPinch = null;

            base.DisconnectHandler(platformView);
        }

        private void UpdateGestureSubscription(IPScrollView pScrollView, DXScrollView v) {
            // Each gesture delegate is set only while the virtual view reports subscribers;
            // otherwise it is null.
            pScrollView.MauiPan = v.HasSubscribersPan ? v.RaisePan : null;
            pScrollView.MauiPinch = v.HasSubscribersPinch ? v.RaisePinch : null;
            pScrollView.MauiSwipe = v.HasSubscribersSwipe ? v.RaiseSwipe : null;
        }

        /// <summary>
        /// Delegate slots that the platform scroll view uses to call back into the virtual view for
        /// layout, scroll offsets, content size and gestures.
        /// </summary>
        public interface IPScrollView {
            Func<Size> MauiDesiredContentSize { get; set; }
            Action<double> MauiScrollX { get; set; }
            Action<double> MauiScrollY { get; set; }
            Func<double, double, Size> MauiMeasure { get; set; }
            Action<Rect> MauiArrange { get; set; }

            Action<double, Point, GestureStatus> MauiPinch { get; set; }
            Action<Point, Point, GestureStatus> MauiPan { get; set; }
            Action<SwipeDirection> MauiSwipe { get; set; }
        }
    }
}
