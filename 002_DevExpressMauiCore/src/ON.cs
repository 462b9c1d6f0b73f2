using System;
using System.Collections.Generic;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Core {
    /// <summary>
    /// Values chosen by device and display: five size classes (extra small to extra large)
    /// separated by four thresholds in device-independent units, plus tablet and orientation.
    /// </summary>
    public static class ON {
        /// <summary>
        /// Width is the threshold for the screen width (or the display's short side), Height the
        /// one for the screen height (or its long side).
        /// </summary>
        public static readonly Size DefaultScreenSmallThreshold = new Size(360, 640);
        public static readonly Size DefaultScreenMediumThreshold = new Size(400, 720);
        public static readonly Size DefaultScreenLargeThreshold = new Size(600, 960);
        public static readonly Size DefaultScreenExtraLargeThreshold = new Size(840, 1280);

        public static bool Tablet => DeviceInfo.Current.Idiom == DeviceIdiom.Tablet;
        public static bool Landscape => DeviceDisplay.Current.MainDisplayInfo.Orientation == DisplayOrientation.Landscape;

        public static T DisplaySize<T>(T extraSmall, T small, T medium, T large, T extraLarge) {
            return (T)DisplaySizeCore(default(T), extraSmall, small, medium, large, extraLarge,
                DefaultScreenSmallThreshold, DefaultScreenMediumThreshold, DefaultScreenLargeThreshold, DefaultScreenExtraLargeThreshold);
        }

        /// <summary>
        /// The display's size class does not depend on orientation: its short side is compared
        /// with the thresholds' Width and its long side with their Height, and a class is reached
        /// only when both fit.
        /// </summary>
        public static object DisplaySizeCore(object unset, object extraSmall, object small, object medium, object large, object extraLarge,
            Size smallThreshold, Size mediumThreshold, Size largeThreshold, Size extraLargeThreshold) {
            double width = DisplayHelper.CurrentScreenWidth, height = DisplayHelper.CurrentScreenHeight;
            double shortSide = Math.Min(width, height), longSide = Math.Max(width, height);
            bool Fits(Size threshold) => shortSide >= threshold.Width && longSide >= threshold.Height;
            int sizeClass = Fits(extraLargeThreshold) ? 4 : Fits(largeThreshold) ? 3 : Fits(mediumThreshold) ? 2 : Fits(smallThreshold) ? 1 : 0;
            return Select(sizeClass, unset, extraSmall, small, medium, large, extraLarge);
        }

        public static object ScreenSizeCore(double size, object unset, object extraSmall, object small, object medium, object large, object extraLarge,
            double smallThreshold, double mediumThreshold, double largeThreshold, double extraLargeThreshold) {
            int sizeClass = size >= extraLargeThreshold ? 4 : size >= largeThreshold ? 3 : size >= mediumThreshold ? 2 : size >= smallThreshold ? 1 : 0;
            return Select(sizeClass, unset, extraSmall, small, medium, large, extraLarge);
        }

        /// <summary>
        /// A size class whose value is unset takes the nearest smaller class that has one, else
        /// the nearest larger; with no value at all the result is unset.
        /// </summary>
        static object Select(int sizeClass, object unset, params object[] values) {
            for(int i = sizeClass; i >= 0; i--)
                if(values[i] != unset) return values[i];
            for(int i = sizeClass + 1; i < values.Length; i++)
                if(values[i] != unset) return values[i];
            return unset;
        }

        static readonly List<ActionInvokerBase> orientationActions = new List<ActionInvokerBase>();
        static DisplayOrientation lastOrientation;

        /// <summary>
        /// Runs action(owner) after each change of the display orientation, for as long as the
        /// owner lives. A delegate on the owner itself is held weakly, so the registration does
        /// not keep the owner alive; any other delegate (a closure) is held strongly.
        /// </summary>
        public static void OrientationChanged<T>(T owner, Action<T> action) where T : class {
            if(orientationActions.Count == 0) {
                lastOrientation = DeviceDisplay.Current.MainDisplayInfo.Orientation;
                DisplayHelper.MainDisplayInfoChanged += OnMainDisplayInfoChanged;
            }
            orientationActions.Add(ReferenceEquals(action.Target, owner)
                ? new WeakReferenceActionInvoker<T>(owner, action)
                : new StrongReferenceActionInvoker<T>(owner, action));
        }

        static void OnMainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e) {
            if(e.DisplayInfo.Orientation == lastOrientation) return;
            lastOrientation = e.DisplayInfo.Orientation;
            foreach(ActionInvokerBase invoker in orientationActions.ToArray()) {
                if(!invoker.Invoke()) orientationActions.Remove(invoker);
            }
            if(orientationActions.Count == 0)
                DisplayHelper.MainDisplayInfoChanged -= OnMainDisplayInfoChanged;
        }
    }
}
