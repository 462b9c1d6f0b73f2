#if ANDROID || IOS

using System;
using Microsoft.Maui;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
#if ANDROID
using HandlerView = global::Android.Views.ViewGroup;
using PlatformSafeKeyboardAreaView = DevExpress.Maui.Core.Android.Internal.DXSafeKeyboardAreaView;
#else
using HandlerView = global::UIKit.UIView;
using PlatformSafeKeyboardAreaView = DevExpress.Maui.Core.IOS.Internal.DXSafeKeyboardAreaView;
#endif

namespace DevExpress.Maui.Core.Internal {
    public class SafeKeyboardAreaViewHandler : DXViewBaseHandler {
        public new SafeKeyboardAreaView VirtualView => (SafeKeyboardAreaView)base.VirtualView;

        public bool IsLegacyAPI {
            get {
#if ANDROID
                return ((DevExpress.Maui.Core.Android.Internal.DXSafeKeyboardAreaView)PlatformView).IsLegacyAPI;
#else
                return false;
#endif
            }
        }


        protected override HandlerView CreatePlatformView() =>
#if ANDROID
            new DevExpress.Maui.Core.Android.Internal.DXSafeKeyboardAreaView(Context);
#else
            new DevExpress.Maui.Core.IOS.Internal.DXSafeKeyboardAreaView();
#endif

        protected override void InitOnVirtualViewChanged(HandlerView pView, DXViewBaseCore? ov, DXViewBaseCore nv) {
            base.InitOnVirtualViewChanged(pView, ov, nv);
            var pv = (PlatformSafeKeyboardAreaView)pView;
            UpdateKeyboardHeight();
            pv.KeyboardHeightChanged += OnKeyboardHeightChanged;
        }
        protected override void UnInit(HandlerView pView) {
            base.UnInit(pView);
            var pv = (PlatformSafeKeyboardAreaView)pView;
            pv.KeyboardHeightChanged -= OnKeyboardHeightChanged;
        }

        private void OnKeyboardHeightChanged(object? sender, EventArgs e) {
            UpdateKeyboardHeight();
        }
        private void UpdateKeyboardHeight() {
            var pv = (PlatformSafeKeyboardAreaView)PlatformView;

#if ANDROID
            double height = Context.FromPixels(pv.KeyboardHeight);
            double debugHeight = 0;
#else
            double height = pv.KeyboardHeight;
            double debugHeight = pv.DebugInfo.KeyboardHeight;
#endif
            VirtualView.UpdateKeyboardInfoAsync(pv.IsKeyboardVisible, height, debugHeight, true);
        }

        internal void ForceInvalidateMeasureToRoot() {
            ((PlatformSafeKeyboardAreaView)PlatformView).ForceInvalidateMeasureToRoot();
        }

        internal double GetAvailableDisplayHeight() {
            var pView = (PlatformSafeKeyboardAreaView)PlatformView;
#if ANDROID
            return Context.FromPixels(pView.GetAvailableDisplayHeight());
#else
            return pView.GetAvailableDisplayHeight();
#endif
        }
    }
}
#endif
