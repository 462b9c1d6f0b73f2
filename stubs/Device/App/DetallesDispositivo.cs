// Stand-in for the app's Android-only DetallesDispositivo.cs on net10.0: the device id that the phone stand-in (stubs/Device, PhoneDevice.Install) publishes.
using System;

namespace EvvoVan
{
    /// <summary>
    /// Identifies this device, as the Android id does on a phone.
    /// </summary>
    public class DetallesDispositivo
    {
        public string GetDeviceID()
        {
            return AppContext.GetData("PhoneDevice.DeviceId") as string;
        }
    }
}
