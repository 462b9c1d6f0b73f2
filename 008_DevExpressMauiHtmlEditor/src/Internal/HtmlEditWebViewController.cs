using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.HtmlEditor.Internal {
    /// <summary>
    /// Keeps the web view in step with its editor: the editor's background is the page's
    /// background, and the web view's focus is the editor's focus, which decides whether the
    /// toolbar shows.
    /// </summary>
    class HtmlEditWebViewController {
        public HtmlEditWebViewController(HtmlEdit owner, HtmlEditWebView webView) {
            Owner = owner;
            WebView = webView;
            WebView.Focused += OnWebViewFocusChanged;
            WebView.Unfocused += OnWebViewFocusChanged;
            Update(nameof(VisualElement.BackgroundColor));
        }

        HtmlEdit Owner { get; }
        HtmlEditWebView WebView { get; }

        public void Update(string propertyName) {
            if(propertyName == nameof(VisualElement.BackgroundColor))
                WebView.BackgroundColor = Owner.BackgroundColor;
        }

        /// <summary>
        /// Puts the caret back into the page, for example after a settings form has closed.
        /// </summary>
        public async Task ResetFocus() {
            WebView.Focus();
            if(Owner.ClientProxy != null)
                await Owner.ClientProxy.FocusAsync();
        }

        void OnWebViewFocusChanged(object sender, FocusEventArgs e) {
            ((IView)Owner).IsFocused = e.IsFocused;
            Owner.ResetEditingStateCore();
        }
    }
}
