// Stand-in for the phone's screen (Essentials' IDeviceDisplay): a 1080 x 2400 portrait display.
namespace Stubs.Device;

sealed class PhoneDisplay : IDeviceDisplay
{
    public bool KeepScreenOn { get; set; }

    public DisplayInfo MainDisplayInfo { get; } = new(1080, 2400, 2.625, DisplayOrientation.Portrait, DisplayRotation.Rotation0);

    public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged
    {
        add { }
        remove { }
    }
}
