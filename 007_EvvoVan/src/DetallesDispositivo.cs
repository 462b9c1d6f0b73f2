/*
 * Returns the device's Android ID, read from secure settings through the app context.
 */
using Android.Provider;

namespace EvvoVan
{
    public class DetallesDispositivo
    {
        public string GetDeviceID()
        {
            return Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Settings.Secure.AndroidId);
        }
    }
}
