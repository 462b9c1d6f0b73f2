/*
 * Connects the cross-platform image editor to the native Android ImageEditor. On connect it pushes
 * source, appearance, frame shape, aspect ratio and zoom limit to the native view, then listens
 * for appearance invalidation. Later property changes are routed to the matching updater. Each
 * updater returns early once the native view is disposed. Rotation, flip and export requests go
 * straight to the native view, and exported drawables are encoded as JPEG or PNG into a stream, an
 * ImageSource or a Base64 string.
 */
using System;
using System.IO;
using System.Threading;
using global::Android.Content;
using global::Android.Graphics;
using global::Android.Widget;
using DevExpress.Android.Editors;
using DevExpress.Maui.Core.Android.Internal;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Controls.Android.Internal;

namespace DevExpress.Maui.Editors {
    public class ImageEditHandler : DXViewHandler<ImageEdit, ImageEditor>, IImageEditExporter, IImageEditInteractor {
        protected override ImageEditor CreateNativeView() {
            return new ImageEditor(Context);
        }
        /// <summary>
        /// Every value is applied before the InvalidateView subscription, so the native view
        /// already matches the virtual view when the first invalidation arrives.
        /// </summary>
        protected override void ConnectHandler(ImageEditor nativeView) {
            base.ConnectHandler(nativeView);
            UpdateImageSource();
            UpdateAppearance();
            UpdateFrameType();
            UpdateAspectRatio();
            UpdateMaxScaleFactor();
            VirtualView.InvalidateView += OnInvalidateView;
        }
        protected override void DisconnectHandler(ImageEditor nativeView) {
            // The handler unsubscribes before base disconnect, so invalidations raised later do
            // not reach a detached handler.
            VirtualView.InvalidateView -= OnInvalidateView;
            base.DisconnectHandler(nativeView);
        }
        /// <summary>
        /// The switch only adds native updates. base.UpdateValue runs for every property, whether
        /// listed here or not.
        /// </summary>
        public override void UpdateValue(string property) {
            switch(property) {
                case nameof(VirtualView.Source):
                    UpdateImageSource();
                    break;
                case nameof(VirtualView.CropAreaBorderColor):
                case nameof(VirtualView.CropAreaBorderThickness):
                case nameof(VirtualView.CropAreaOffset):
                case nameof(VirtualView.ScrimColor):
                    UpdateAppearance();
                    break;
                case nameof(VirtualView.CropAreaRatioX):
                case nameof(VirtualView.CropAreaRatioY):
                    UpdateAspectRatio();
                    break;
                case nameof(VirtualView.CropAreaShape):
                    UpdateFrameType();
                    break;
                case nameof(VirtualView.MaxScaleFactor):
                    UpdateMaxScaleFactor();
                    break;
            }
            base.UpdateValue(property);
        }
        /// <summary>
        /// An invalidation re-applies all four appearance values rather than a single property.
        /// </summary>
        void OnInvalidateView(object sender, DXViewInvalidateEventArgs e) {
            UpdateAppearance();
        }
        void UpdateAppearance() {
            if(PlatformView.IsDisposed())
                return;
            // Colors come from ActualAppearance, not the raw properties, and are passed as Android
            // color ints. Thickness and offset are converted from device-independent units to
            // pixels.
            PlatformView.FrameColor = (int)VirtualView.ActualAppearance.CropAreaBorderColor.ToAndroidColor();
            PlatformView.ScrimColor = (int)VirtualView.ActualAppearance.ScrimColor.ToAndroidColor();
            PlatformView.FrameThickness = Context.DXToPixels((double)VirtualView.ActualAppearance.CropAreaBorderThickness);
            PlatformView.FrameOffset = Context.DXToPixels((double)VirtualView.ActualAppearance.CropAreaOffset);
        }
        void UpdateAspectRatio() {
            if(PlatformView.IsDisposed())
                return;
            // Both ratio parts are pushed together whenever either CropAreaRatioX or
            // CropAreaRatioY changes.
            PlatformView.AspectWidth = VirtualView.CropAreaRatioX;
            PlatformView.AspectHeight = VirtualView.CropAreaRatioY;
        }
        void UpdateFrameType() {
            if(PlatformView.IsDisposed())
                return;
            PlatformView.FrameType = VirtualView.CropAreaShape.ToDXFrameType();
        }
        void UpdateMaxScaleFactor() {
            if(PlatformView.IsDisposed())
                return;
            PlatformView.MaxScaleFactor = VirtualView.MaxScaleFactor.ToFloat();
        }
        /// <summary>
        /// The cancellation token is read before the await, so the token used is the one current
        /// when loading started. A null Source clears the drawable and raises no ImageLoaded event.
        /// </summary>
        async void UpdateImageSource() {
            if(PlatformView.IsDisposed())
                return;
            CancellationToken token = VirtualView.ImageLoadingCancellationToken;
            if(VirtualView.Source == null) {
                PlatformView.SetImageDrawable(null);
                return;
            }
            // The native view is captured in a local, so the check after the await tests the view
            // that started the load. If that view was disposed in the meantime, the drawable is
            // dropped but ImageLoaded is still raised.
            var nativeView = PlatformView;
            try {
                // WaitAsync stops the wait when the token is cancelled. The resulting
                // OperationCanceledException is swallowed, so a cancelled load leaves the current
                // image as it is and raises no event.
                var drawable = await VirtualView.Source.ToPlatformImageAsync().WaitAsync(token);
                if(!nativeView.IsDisposed())
                    nativeView.SetImageDrawable(drawable);
                VirtualView.RaiseImageLoaded();
            }
            catch(OperationCanceledException) { }
        }
        public void RotateLeft() {
            if(PlatformView.IsDisposed())
                return;
            PlatformView.LeftRotation();
        }
        public void RotateRight() {
            if(PlatformView.IsDisposed())
                return;
            PlatformView.RightRotation();
        }
        public void FlipVertical() {
            if(PlatformView.IsDisposed())
                return;
            PlatformView.VerticalFlip();
        }
        public void FlipHorizontal() {
            if(PlatformView.IsDisposed())
                return;
            PlatformView.HorizontalFlip();
        }
        /// <summary>
        /// Changes the virtual view's property rather than the native frame. Any value other than
        /// Ellipse switches to Ellipse.
        /// </summary>
        public void SwitchCropAreaShape() {
            if(VirtualView.CropAreaShape == CropAreaShape.Ellipse)
                VirtualView.CropAreaShape = CropAreaShape.Rectangle;
            else
                VirtualView.CropAreaShape = CropAreaShape.Ellipse;
        }
        /// <summary>
        /// Reset reloads the image from Source through the same asynchronous path as a Source
        /// change.
        /// </summary>
        public void Reset() {
            UpdateImageSource();
        }
        /// <summary>
        /// The stream is built inside the factory, so the image is encoded each time the
        /// ImageSource opens it. It therefore reflects the editor state at read time, not at call
        /// time. Position is rewound so the reader starts at the first byte.
        /// </summary>
        public Microsoft.Maui.Controls.ImageSource SaveAsImageSource(ImageFormat imageFormat, bool crop) {
            return Microsoft.Maui.Controls.ImageSource.FromStream(() => {
                var stream = new MemoryStream();
                SaveAsStream(stream, imageFormat, crop);
                stream.Position = 0;
                return stream;
            });
        }
        /// <summary>
        /// With crop set, the native Crop() result is encoded; otherwise Export() is. Every format
        /// other than Jpeg is written as PNG. There is no disposal check here.
        /// </summary>
        public void SaveAsStream(Stream stream, ImageFormat imageFormat, bool crop) {
            var drawable = crop ? PlatformView.Crop() : PlatformView.Export();
            if(imageFormat == ImageFormat.Jpeg)
                drawable.PlatformImageToJpegStream(stream);
            else
                drawable.PlatformImageToPngStream(stream);
        }
        /// <summary>
        /// ToArray copies the whole buffer, so the Base64 text covers every encoded byte.
        /// </summary>
        public string SaveAsBase64(ImageFormat imageFormat, bool crop) {
            var stream = new MemoryStream();
            SaveAsStream(stream, imageFormat, crop);
            stream.Position = 0;
            return Convert.ToBase64String(stream.ToArray());
        }
        public Microsoft.Maui.Graphics.Rect GetCropAreaCoordinates() {
            return PlatformView.CalculateCropTransformation().ToMauiRect();
        }
    }
}
