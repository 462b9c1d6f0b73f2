/*
 * Detects flings on a view and reports each one as a single swipe direction to the owner's
 * MauiSwipe handler. The axis the finger travelled farther on picks the direction. The swipe fires
 * only when that travel exceeds the system touch slop and the speed on that axis exceeds the
 * system minimum fling velocity.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Microsoft.Maui;
using AView = Android.Views.View;
namespace DevExpress.Maui.Core.Android.Internal {
    public class DXPanAndSwipeGestureListener : GestureDetector.SimpleOnGestureListener {
        readonly int SWIPE_THRESHOLD;
        readonly int SWIPE_VELOCITY_THRESHOLD;
        internal DevExpress.Maui.Core.Internal.IDXPanAndSwipeGestureOwner Owner { get; }
        Context Context { get; }
        public DXPanAndSwipeGestureListener(Context context, DevExpress.Maui.Core.Internal.IDXPanAndSwipeGestureOwner owner) {
            Context = context;
            this.Owner = owner;
            // Both thresholds come from the device's scaled configuration, so they are in pixels
            // and can be compared with the raw event coordinates.
            ViewConfiguration configuration = ViewConfiguration.Get(context);
            SWIPE_THRESHOLD = configuration.ScaledTouchSlop;
            SWIPE_VELOCITY_THRESHOLD = configuration.ScaledMinimumFlingVelocity;
        }
        /// <summary>
        /// For example, a fling from (100, 200) to (300, 220) gives diffX 200 and diffY 20, so the
        /// horizontal axis wins and Right is reported if 200 passes the slop and velocityX passes
        /// the minimum.
        /// </summary>
        public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) {
            if(Owner.MauiSwipe == null)
                return base.OnFling(e1, e2, velocityX, velocityY);
            var diffX = (float)e2.RawX - (float)e1.RawX;
            var diffY = (float)e2.RawY - (float)e1.RawY;
            double absDiffX = Math.Abs(diffX);
            double absDiffY = Math.Abs(diffY);
            if(absDiffX > absDiffY) {
                if(absDiffX > SWIPE_THRESHOLD && Math.Abs(velocityX) > SWIPE_VELOCITY_THRESHOLD) {
                    Owner.MauiSwipe?.Invoke(diffX > 0 ? SwipeDirection.Right : SwipeDirection.Left);
                }
            } else {
                if(absDiffY > SWIPE_THRESHOLD && Math.Abs(velocityY) > SWIPE_VELOCITY_THRESHOLD) {
                    Owner.MauiSwipe?.Invoke(diffY > 0 ? SwipeDirection.Down : SwipeDirection.Up);
                }
            };
            // The base result is returned whether or not a swipe fired, so reporting a swipe does
            // not mark the fling as handled.
            return base.OnFling(e1, e2, velocityX, velocityY);
        }
    }
}
