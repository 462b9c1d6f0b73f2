// Stand-in for the phone's file and photo pickers (Essentials' IFilePicker, IMediaPicker): the current page asks for the path of the file.
namespace Stubs.Device;

sealed class PhoneFilePicker : IFilePicker
{
    public Task<FileResult?> PickAsync(PickOptions? options = null) => AskForFile(options?.PickerTitle ?? "Select a file");

    public Task<IEnumerable<FileResult?>> PickMultipleAsync(PickOptions? options = null) => throw new FeatureNotSupportedException();

    /// <summary>A blank answer, or a path to no file, is a cancelled pick.</summary>
    internal static async Task<FileResult?> AskForFile(string title)
    {
        string? path = await PhoneDevice.CurrentPage().DisplayPromptAsync(title, "Path of the file:");
        return string.IsNullOrWhiteSpace(path) || !File.Exists(path.Trim()) ? null : new FileResult(Path.GetFullPath(path.Trim()));
    }
}

sealed class PhoneMediaPicker : IMediaPicker
{
    public bool IsCaptureSupported => true;

    public Task<FileResult?> PickPhotoAsync(MediaPickerOptions? options = null) => PhoneFilePicker.AskForFile(options?.Title ?? "Select a photo");

    public Task<FileResult?> CapturePhotoAsync(MediaPickerOptions? options = null) => PhoneFilePicker.AskForFile(options?.Title ?? "Take a photo");

    public Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions? options = null) => throw new FeatureNotSupportedException();

    public Task<FileResult?> PickVideoAsync(MediaPickerOptions? options = null) => throw new FeatureNotSupportedException();

    public Task<List<FileResult>> PickVideosAsync(MediaPickerOptions? options = null) => throw new FeatureNotSupportedException();

    public Task<FileResult?> CaptureVideoAsync(MediaPickerOptions? options = null) => throw new FeatureNotSupportedException();
}
