/*
 * Immutable description of an image for the editor: a MAUI ImageSource, an HtmlSize width and
 * height, and an optional image type.
 */
using DevExpress.Maui.HtmlEditor.Internal;
using Microsoft.Maui.Controls;
namespace DevExpress.Maui.HtmlEditor;

public class HtmlImage {
    public HtmlImage(HtmlImageType? imageType, ImageSource source, HtmlSize width, HtmlSize height) {
        Source = source;
        Width = width;
        Height = height;
        ImageType = imageType;
    }
    public ImageSource Source { get; }
    public HtmlSize Width { get; }
    public HtmlSize Height { get; }
    public HtmlImageType? ImageType { get; }
}
