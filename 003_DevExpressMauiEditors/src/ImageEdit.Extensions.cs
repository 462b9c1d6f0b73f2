/*
 * Maps the editor's crop shape onto the native frame type and turns a native crop rectangle into a
 * MAUI rectangle. The image editor handler uses both when it configures the native view and when
 * it reads the crop area back.
 */
using System;
using DevExpress.Android.Editors;
using DevExpress.Android.Editors.Util;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Editors {
    public static class ImageEditExtensions {
        /// <summary>
        /// Only Ellipse and Rectangle have a native counterpart. Any other value throws
        /// NotSupportedException, so a new shape needs a case here.
        /// </summary>
        public static FrameType ToDXFrameType(this CropAreaShape frameType) {
            switch(frameType) {
                case CropAreaShape.Ellipse:
                    return FrameType.Ellipse;
                case CropAreaShape.Rectangle:
                    return FrameType.Rectangle;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// X and Y come from the getter methods, and width and height from properties. The values
        /// are copied unchanged, with no unit conversion.
        /// </summary>
        public static Microsoft.Maui.Graphics.Rect ToMauiRect(this DevExpress.Android.Editors.Util.RectF rectF) => new Microsoft.Maui.Graphics.Rect(rectF.GetX(), rectF.GetY(), rectF.Width, rectF.Height);
    }
}
