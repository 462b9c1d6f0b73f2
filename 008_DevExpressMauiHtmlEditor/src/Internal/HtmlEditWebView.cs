using System;
using System.IO;
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.HtmlEditor.Internal {
    /// <summary>
    /// The web view the editor's page runs in. The page ships with the part as the embedded
    /// resource Resources/HtmlEditPage.html and is loaded as HTML text.
    /// </summary>
    public class HtmlEditWebView : WebView {
        internal const string PageResourceName = "DevExpress.Maui.HtmlEditor.HtmlEditPage.html";
        static readonly Lazy<string> page = new Lazy<string>(ReadPage);

        public HtmlEditWebView() {
            Source = new HtmlWebViewSource { Html = page.Value };
        }

        static string ReadPage() {
            using(var stream = typeof(HtmlEditWebView).Assembly.GetManifestResourceStream(PageResourceName))
            using(var reader = new StreamReader(stream)) {
                return reader.ReadToEnd();
            }
        }
    }
}
