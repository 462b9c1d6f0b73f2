/*
 * Replaces the Android arrange step for a DXLabel unless ActualEnableStandardLayout asks for the
 * base behavior. The MAUI frame is converted to pixels and mirrored when the parent lays out
 * right-to-left. The label is re-measured with exact specs when it fills an axis but still has no
 * size, and is then laid out. Finally the Frame command is dispatched with the original frame
 * through the handler's Invoke.
 */
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Handlers;
using Android.Views;

namespace DevExpress.Maui.Core.Internal {
    public class DXLabelHandler : LabelHandler {
        public new DXLabel VirtualView { get { return (DXLabel)base.VirtualView; } }

        public override void PlatformArrange(Rect rect) {
            if(VirtualView.ActualEnableStandardLayout) {
                base.PlatformArrange(rect);
                return;
            }
            PlatformArrangeHandler(rect);
        }

        void PlatformArrangeHandler(Rect frame) {
            AppCompatTextView platformView = PlatformView;

            if(platformView == null || MauiContext == null || Context == null)
                return;

            // A negative width or height is not a usable frame, so the platform view keeps its
            // current layout.
            if(frame.Width < 0 || frame.Height < 0)
                return;

            int l, t, r, b;

            l = DpiHelper.ToPixels(frame.Left);
            t = DpiHelper.ToPixels(frame.Top);
            b = DpiHelper.ToPixels(frame.Bottom);
            r = DpiHelper.ToPixels(frame.Right);

            int width = r - l;
            int height = b - t;

            var parent = platformView.Parent;
            if(parent != null) {
                // Mirrors the horizontal position inside the parent: with a parent 400 px wide, l
                // 10 and width 100, l becomes 400 - 10 - 100 = 290 and r becomes 390.
                if(parent.LayoutDirection == global::Android.Views.LayoutDirection.Rtl) {
                    if(parent is global::Android.Views.View containerView) {
                        l = containerView.Width - l - width;
                        r = l + width;
                    }
                }
            }

            if(NeedsRemeasure()) {
                // Exact specs use the larger of the frame and the last measured size, so the label
                // is never measured smaller than it last reported.
                int w = System.Math.Max(width, platformView.MeasuredWidth);
                int h = System.Math.Max(height, platformView.MeasuredHeight);

                var widthSpec = Microsoft.Maui.Platform.MeasureSpecExtensions.MakeMeasureSpec(MeasureSpecMode.Exactly, w);
                var heightSpec = Microsoft.Maui.Platform.MeasureSpecExtensions.MakeMeasureSpec(MeasureSpecMode.Exactly, h);
                platformView.Measure(widthSpec, heightSpec);
            }

            platformView.Layout(l, t, r, b);
            this.Invoke(nameof(Frame), frame);
        }

        /// <summary>
        /// Returns true only when at least one alignment is Fill and the virtual view's Width or
        /// Height is still negative.
        /// </summary>
        bool NeedsRemeasure() {
            IView virtualView = VirtualView;

            if(virtualView.VerticalLayoutAlignment != Microsoft.Maui.Primitives.LayoutAlignment.Fill &&
                virtualView.HorizontalLayoutAlignment != Microsoft.Maui.Primitives.LayoutAlignment.Fill)
                return false;

            if(virtualView.Width >= 0 && virtualView.Height >= 0)
                return false;

            return true;
        }
    }
}
