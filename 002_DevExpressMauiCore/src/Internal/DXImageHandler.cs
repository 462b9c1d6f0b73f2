/*
 * Applies a DXImage's TintColor to the Android ImageView. This happens when the handler connects
 * and again whenever TintColor changes. A null tint clears the color filter, and any other tint
 * becomes an SrcIn filter.
 */
using AndroidX.AppCompat.Widget;
using Android.Widget;
using Android.Graphics;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

namespace DevExpress.Maui.Core.Internal {
    public class DXImageHandler : ImageHandler {
        protected override void ConnectHandler(ImageView nativeView) {
            base.ConnectHandler(nativeView);
            UpdateColorFilter();
        }
        public override void UpdateValue(string property) {
            if(property == nameof(DXImage.TintColor))
                UpdateColorFilter();
            base.UpdateValue(property);
        }
        void UpdateColorFilter() {
            if(VirtualView is not DXImage image)
                return;
            if(PlatformView.IsDisposed())
                return;
            if(image.TintColor == null)
                PlatformView.ClearColorFilter();
            else
                PlatformView.SetColorFilter(image.TintColor.ToPlatform(), PorterDuff.Mode.SrcIn);
        }
    }
}
