/*
 * Turns an HtmlImageInfo into an HtmlImage. A base64 data URI whose MIME prefix is in the table is
 * decoded into bytes and wrapped in a stream-backed ImageSource, and any other string that parses
 * as an absolute URI becomes a URI source. Width and height strings go through HtmlSizeConverter.
 * Null is returned when the info is null or no source can be built.
 */
namespace DevExpress.Maui.HtmlEditor.Internal {
    public class HtmlImageConvert {
        /// <summary>
        /// Prefixes are matched case-insensitively at the start of ImageString. None is a prefix of
        /// another, so at most one entry can match.
        /// </summary>
        static readonly Dictionary<HtmlImageType, string> ImageTypeToPatternList = new Dictionary<HtmlImageType, string> {
            { HtmlImageType.Bmp, "data:image/bmp;base64," },
            { HtmlImageType.Gif, "data:image/gif;base64," },
            { HtmlImageType.Jpeg, "data:image/jpeg;base64," },
            { HtmlImageType.Png, "data:image/png;base64," },
            { HtmlImageType.Svg, "data:image/svg;base64," },
            { HtmlImageType.Webp, "data:image/webp;base64," }
        };

        public static HtmlImage FromHtmlImageInfo(HtmlImageInfo imageInfo) {
            if (imageInfo == null) return null;
            HtmlImageType? imageType = null;
            string imagePattern = null;
            foreach (var item in ImageTypeToPatternList) {
                if (imageInfo.ImageString.StartsWith(item.Value, StringComparison.InvariantCultureIgnoreCase)) {
                    imageType = item.Key;
                    imagePattern = item.Value;
                }
            }
            Microsoft.Maui.Controls.ImageSource imageSource = null;
            if (imageType != null) {
                // The payload after the prefix is decoded once, and invalid base64 throws
                // FormatException. The lambda captures the byte array, so each call to the factory
                // gets a fresh MemoryStream over the same bytes.
                var imageBytes = Convert.FromBase64String(imageInfo.ImageString.Substring(imagePattern.Length));
                imageSource = Microsoft.Maui.Controls.ImageSource.FromStream(() => new MemoryStream(imageBytes));
            } else if (Uri.TryCreate(imageInfo.ImageString, UriKind.Absolute, out var uri)) {
                imageSource = Microsoft.Maui.Controls.ImageSource.FromUri(uri);
            }
            // If no source could be built, the size strings are never parsed.
            if (imageSource == null) return null;
            var width = HtmlSizeConverter.FromString(imageInfo.Width);
            var height = HtmlSizeConverter.FromString(imageInfo.Height);
            // imageType stays null for URI-based images.
            return new HtmlImage(imageType, imageSource, width, height);
        }
    }
}
