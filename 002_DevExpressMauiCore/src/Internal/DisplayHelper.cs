using System;
using Microsoft.Maui.Devices;

namespace DevExpress.Maui.Core.Internal {
    /// <summary>
    /// The main display in device-independent units.
    /// </summary>
    public static class DisplayHelper {
        public static event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged {
            add { DeviceDisplay.Current.MainDisplayInfoChanged += value; }
            remove { DeviceDisplay.Current.MainDisplayInfoChanged -= value; }
        }

        public static double CurrentScreenWidth => ToUnits(DeviceDisplay.Current.MainDisplayInfo.Width);
        public static double CurrentScreenHeight => ToUnits(DeviceDisplay.Current.MainDisplayInfo.Height);

        /// <summary>
        /// A display that reports no density is taken as one pixel per unit.
        /// </summary>
        static double ToUnits(double pixels) {
            double density = DeviceDisplay.Current.MainDisplayInfo.Density;
            return density > 0 ? pixels / density : pixels;
        }
    }
}
