// Stand-in for CommunityToolkit.Maui.Storage.FileSaver (package not served here): saves into the app data's Documents folder instead of asking for a folder.
namespace CommunityToolkit.Maui.Storage;

public class FileSaver
{
    public static FileSaver Default { get; } = new();

    public async Task<FileSaverResult> SaveAsync(string fileName, Stream stream)
    {
        try
        {
            string folder = Path.Combine(FileSystem.Current.AppDataDirectory, "Documents");
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, Path.GetFileName(fileName));
            using (FileStream file = File.Create(path))
                await stream.CopyToAsync(file);
            return new FileSaverResult(path, null);
        }
        catch (Exception ex)
        {
            return new FileSaverResult(null, ex);
        }
    }
}

public record FileSaverResult(string? FilePath, Exception? Exception)
{
    public bool IsSuccessful => Exception is null;
}
