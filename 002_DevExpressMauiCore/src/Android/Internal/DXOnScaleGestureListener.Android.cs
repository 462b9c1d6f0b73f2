/*
 * Turns Android pinch-scale callbacks into calls on the owning scroll view's MauiPinch handler.
 * Each call passes the current scale factor, the focal point converted from pixels by ToMaui, and
 * a Started, Running or Completed status. IsPinching is true from the first scale callback until
 * the end callback, and the scroll view reads it to keep pan and swipe detection out of a pinch.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Widget;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Core.Internal.DXScrollViewHandler;
using Microsoft.Maui;
using Microsoft.Maui.Platform;
using AView = Android.Views.View;
namespace DevExpress.Maui.Core.Android.Internal {
    public class DXOnScaleGestureListener : ScaleGestureDetector.SimpleOnScaleGestureListener {
        Context Context { get; }
        public IPScrollView PScrollView { get; }
        public bool IsPinching { get; private set; }
        public DXOnScaleGestureListener(Context context, IPScrollView pScrollView) {
            Context = context;
            PScrollView = pScrollView;
        }
        public override bool OnScaleBegin(ScaleGestureDetector detector) {
            this.IsPinching = true;
            PScrollView.MauiPinch?.Invoke(
                detector.ScaleFactor,
                Context.ToMaui(detector.FocusX, detector.FocusY),
                GestureStatus.Started
            );
            // Returning true accepts the gesture, so the detector goes on to send OnScale and
            // OnScaleEnd for it.
            return true;
        }
        public override bool OnScale(ScaleGestureDetector detector) {
            this.IsPinching = true;
            PScrollView.MauiPinch?.Invoke(
                detector.ScaleFactor,
                Context.ToMaui(detector.FocusX, detector.FocusY),
                GestureStatus.Running
            );
            // True tells the detector this step was consumed, so the next ScaleFactor is measured
            // from this event rather than accumulated.
            return true;
        }
        public override void OnScaleEnd(ScaleGestureDetector detector) {
            // Cleared before the handler runs, so code inside the Completed handler already sees
            // the pinch as over.
            this.IsPinching = false;
            PScrollView.MauiPinch?.Invoke(
                detector.ScaleFactor,
                Context.ToMaui(detector.FocusX, detector.FocusY),
                GestureStatus.Completed
            );
        }
    }
}
