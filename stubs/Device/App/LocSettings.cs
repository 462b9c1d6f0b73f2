// Stand-in for the app's Android-only Platforms/LocSettings.cs on net10.0: GPS state from the phone stand-in's Geolocation; opening the settings is printed.
using System;
using EvvoVan.Services.Interfaces;
using Microsoft.Maui.Devices.Sensors;

namespace EvvoVan.Platforms
{
    public class LocSettings: ILocSettings
    {
        /// <summary>
        /// True when the phone has location on. Any exception yields false, as on Android.
        /// </summary>
        public bool isGpsAvailable()
        {
            try
            {
                return Geolocation.Default.IsEnabled;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void OpenSettings()
        {
            Console.Out.WriteLine("[settings] location");
        }
    }
}
