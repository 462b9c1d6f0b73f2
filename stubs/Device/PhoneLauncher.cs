// Stand-in for the phone's launcher and browser (Essentials' ILauncher, IBrowser): records what they were asked to open and prints it.
namespace Stubs.Device;

sealed class PhoneLauncher : ILauncher
{
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

    public Task<bool> OpenAsync(Uri uri)
    {
        PhoneDevice.Open("launcher", uri.ToString());
        return Task.FromResult(true);
    }

    public Task<bool> OpenAsync(OpenFileRequest request)
    {
        PhoneDevice.Open("launcher", request.File.FullPath);
        return Task.FromResult(true);
    }

    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
}

sealed class PhoneBrowser : IBrowser
{
    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
    {
        PhoneDevice.Open("browser", uri.ToString());
        return Task.FromResult(true);
    }
}
