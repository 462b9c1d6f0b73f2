/*
 * Android implementation of ILocSettings that checks whether the GPS location provider is enabled
 * and opens the system location settings screen. Both methods catch every exception: the check
 * then reports false, and opening settings does nothing.
 */
using System;
using Android.Content;
using Android.Locations;
using EvvoVan.Services.Interfaces;
using Microsoft.Maui.ApplicationModel;

namespace EvvoVan.Platforms
{
    public class LocSettings: ILocSettings
    {
        public bool isGpsAvailable()
        {
            bool LocAvailable = false;
            try
            {
               
                // If the location service comes back null, the result stays false.
                LocationManager ? lm = (LocationManager?)Android.App.Application.Context.GetSystemService(Android.App.Application.LocationService);
                if (lm != null)
                { 
                    if (!lm.IsProviderEnabled(LocationManager.GpsProvider))
                    {
                        LocAvailable = false;
                    }
                    else
                    {
                        LocAvailable = true;
                    }
                }

                return LocAvailable;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void OpenSettings()
        {
            try
            {
                Intent intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                // NewTask is needed because the activity is started from the application context
                // rather than from an activity.
                intent.AddFlags(ActivityFlags.NewTask);
                
                Platform.AppContext.StartActivity(intent);
            }
            catch (Exception)
            {
            }
        }
    }
}
