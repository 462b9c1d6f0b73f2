/*
 * Picks an HtmlImageType from a file path's extension, with Png as the fallback.
 */
namespace DevExpress.Maui.HtmlEditor.Internal {
    public static class ImageHelper {
        public static HtmlImageType GetImageTypeFromFilePath(string filePath) {
            string extension = Path.GetExtension(filePath);
            // The switch compares case-sensitively, so ".JPG" misses the Jpeg case and falls to
            // Png.
            switch (extension) {
                case ".png":
                    return HtmlImageType.Png;
                case ".jpg":
                case ".jpeg":
                    return HtmlImageType.Jpeg;
                case ".gif":
                    return HtmlImageType.Gif;
                // Any other extension, or a path with no extension, gives Png.
                default:
                    return HtmlImageType.Png;
            }
        }
    }
}
