/*
 * Android application class that hands the JNI handle to its base and builds the MAUI app through
 * MauiProgram.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using EvvoVan;

namespace EvvoVan
{
    [Application]
    public class MainApplication : MauiApplication
    {
        public MainApplication(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
    }
}
