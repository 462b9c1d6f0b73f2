// Stand-in for the phone's device information (Essentials' IDeviceInfo): an Android 14 phone.
namespace Stubs.Device;

sealed class PhoneInfo : IDeviceInfo
{
    public string Model => "PhoneHost";

    public string Manufacturer => "Stand-in";

    public string Name => "PhoneHost";

    public string VersionString => "14";

    public Version Version => new(14, 0);

    public DevicePlatform Platform => DevicePlatform.Android;

    public DeviceIdiom Idiom => DeviceIdiom.Phone;

    public DeviceType DeviceType => DeviceType.Virtual;
}
