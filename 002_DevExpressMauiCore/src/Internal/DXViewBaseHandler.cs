#if ANDROID || IOS

#if ANDROID
using HandlerView = global::Android.Views.ViewGroup;
using HandlerChildView = global::Android.Views.View;
#else
using HandlerView = global::UIKit.UIView;
using HandlerChildView = global::UIKit.UIView;
#endif

using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Platform;

namespace DevExpress.Maui.Core.Internal {
    public class DXViewBaseHandler : DXViewHandlerBase<DXViewBaseCore> {
        public interface IPView {
            bool IsClippedToBounds { set; }

            bool UseRippleEffect { set; }
            Color RippleColor { set; }
            RippleEffectPosition RippleEffectPosition { set; }

            Thickness BorderThickness { set; }
            CornerRadius CornerRadius { set; }
            Color BorderColor { set; }

            DXBrushConnector.ColorOrBrush BackgroundBrush { set; }

            System.Func<double, double, Size>? MauiMeasure { set; }
            System.Action<Rect>? MauiArrange { set; }
            System.Action<Microsoft.Maui.Graphics.Point>? MauiTap { set; }
            System.Action<Microsoft.Maui.Graphics.Point>? MauiLongTap { set; }
            System.Action<Microsoft.Maui.Graphics.Point>? MauiDoubleTap { set; }
            System.Action<Microsoft.Maui.Graphics.Point>? MauiTapPressed { set; }
            System.Action<Microsoft.Maui.Graphics.Point>? MauiTapReleased { set; }
            System.Action<Microsoft.Maui.Graphics.Point, Microsoft.Maui.Graphics.Point, GestureStatus>? MauiPan { set; }
            System.Action<SwipeDirection>? MauiSwipe { set; }

            void AddChild(HandlerChildView child, int index);
            void RemoveChild(HandlerChildView child);
            void RemoveChildAt(int index);
            int IndexOfChild(HandlerChildView child);

            void ClearChildren();

            public bool IsDisposed => ((HandlerView)this).IsDisposed();

            void ShowRippleLayer();
            void ShowRippleLayer(Microsoft.Maui.Graphics.Point point);
            void HideRippleLayer();
        }

        public static readonly IPropertyMapper<DXViewBaseCore, DXViewBaseHandler> PropertyMapper = new PropertyMapper<DXViewBaseCore, DXViewBaseHandler>(ViewHandler.ViewMapper) {
            ["BackgroundColor"] = static (h, x) => { },
            ["Background"] = static (h, x) => { },
        };

        public IPView PView => (IPView)PlatformView;

        public DXViewBaseHandler() : base(PropertyMapper) { }
        public DXViewBaseHandler(IPropertyMapper mapper, CommandMapper? commandMapper = null)
            : base(mapper, commandMapper) { }

        public void UpdateAppearance() { UpdateAppearance(PView, VirtualView); }
        public void UpdateGestureSubscription() { UpdateGestureSubscription(PView, VirtualView); }

        public void AddChild(Element child) {
            if(PView.IsDisposed) return;
            int extraIndex = VirtualView.VisualChildrenCore.OrderBy((x) => x.ZIndex).IndexOf((x) => x == child);
            PView.AddChild(child.ToPlatform(MauiContext!), extraIndex);
        }

        public void RemoveChild(Element child) {
            if(PView.IsDisposed) return;
            PView.RemoveChild(child.ToPlatform(MauiContext!));
        }

        public void UpdateZOrder() {
            if(PView.IsDisposed) return;
            int index = 0;
            foreach(var ve in VirtualView.VisualChildrenCore.OrderBy((x) => x.ZIndex).ToList()) {
                var view = ve.ToPlatform(MauiContext!);
                int cur = PView.IndexOfChild(view);
                if(cur != index) {
                    PView.RemoveChildAt(cur);
                    PView.AddChild(view, index);
                }
                index++;
            }
        }

        public void ClearChildren() { ClearChildren(PView); }

        internal void ShowRippleLayer() {
            if(PView.IsDisposed) return;
            PView.ShowRippleLayer();
        }
        internal void ShowRippleLayer(Microsoft.Maui.Graphics.Point point) {
            if(PView.IsDisposed) return;
            PView.ShowRippleLayer(point);
        }
        internal void HideRippleLayer() {
            if(PView.IsDisposed) return;
            PView.HideRippleLayer();
        }

        protected override HandlerView CreatePlatformView() =>
#if ANDROID
            new DevExpress.Maui.Core.Android.Internal.PView(Context, VirtualView.UserInteractionEnabled);
#else
            new DevExpress.Maui.Core.IOS.Internal.PView();
#endif

        protected override void InitOnVirtualViewChanged([NotNull] HandlerView pView, DXViewBaseCore? ov, [NotNull] DXViewBaseCore nv) {
            if(ov is not null && ov.UserInteractionEnabled != nv.UserInteractionEnabled) {
                RecreatePlatformView();
                return;
            }

            IPView pv = (IPView)pView;
            pv.MauiMeasure = (w, h) => nv.MainMeasure(new Size(w, h));
            pv.MauiArrange = (r) => nv.MainArrange(r);

            UpdateAppearance(pv, nv);
            UpdateGestureSubscription(pv, nv);

            if(ov is not null) ClearChildren();
            nv.VisualChildrenCore.OrderBy((x) => x.ZIndex).ForEach(AddChild);
        }

        protected override void UnInit([NotNull] HandlerView pView) {
            IPView pv = (IPView)pView;
            pv.MauiMeasure = null;
            pv.MauiArrange = null;
            pv.MauiTap = null;
            pv.MauiLongTap = null;
            pv.MauiDoubleTap = null;
            pv.MauiTapPressed = null;
            pv.MauiTapReleased = null;
            pv.MauiPan = null;
            pv.MauiSwipe = null;
            ClearChildren(pv);
        }

        private void UpdateAppearance(IPView pView, DXViewBaseCore v) {
            if(pView.IsDisposed) return;
            pView.IsClippedToBounds = v.CoreIsClippedToBounds;
            pView.CornerRadius = v.CoreCornerRadius.GetNotNaN();
            pView.BorderThickness = v.CoreBorderThickness.GetNotNaN();
            pView.BorderColor = v.CoreBorderColor;
            pView.BackgroundBrush = v.CoreBackground;
            pView.RippleColor = v.CoreRippleColor;
            pView.RippleEffectPosition = v.CoreRippleEffectPosition;
        }
        private void UpdateGestureSubscription(IPView pView, DXViewBaseCore v) {
            if(pView.IsDisposed) return;
            pView.MauiTap = v.HasSubscribersTap ? v.RaiseTap : null;
            pView.MauiLongTap = v.HasSubscribersLongTap ? v.RaiseLongTap : null;
            pView.MauiDoubleTap = v.HasSubscribersDoubleTap ? v.RaiseDoubleTap : null;
            pView.MauiTapPressed = v.HasSubscribersTapPressed ? v.RaiseTapPressed : null;
            pView.MauiTapReleased = v.HasSubscribersTapReleased ? v.RaiseTapReleased : null;
            pView.MauiPan = v.HasSubscribersPan ? v.RaisePan : null;
            pView.MauiSwipe = v.HasSubscribersSwipe ? v.RaiseSwipe : null;

            pView.UseRippleEffect = v.CoreUseRippleEffect;
        }

        private void ClearChildren(IPView pView) {
            if(pView.IsDisposed) return;
            pView.ClearChildren();
        }
    }
}
#endif
