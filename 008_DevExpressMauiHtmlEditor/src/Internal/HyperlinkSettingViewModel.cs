/*
 * Holds the link text and address for the hyperlink form and applies them to the attached editor.
 * Attaching an editor copies an existing hyperlink under the selection, or else the selected text,
 * and records the selection range that Apply later targets.
 */
using DevExpress.Maui.Core;

namespace DevExpress.Maui.HtmlEditor.Internal {
    public class HyperlinkSettingViewModel : HtmlEditViewModelBase {
        public HyperlinkSettingViewModel() {
            // Apply is enabled only when both Text and Url are non-empty. Each setter calls
            // ChangeCanExecute so that bound controls refresh as the values change.
            ApplyCommand = new Command(Apply, () => !string.IsNullOrEmpty(Text) && !string.IsNullOrEmpty(Url));
        }
        public string Text {
            get => GetValue<string>();
            set {
                SetValue<string>(value, () => {
                    ApplyCommand?.ChangeCanExecute();
                });
            }
        }
        public string Url {
            get => GetValue<string>();
            set {
                SetValue<string>(value, () => {
                    ApplyCommand?.ChangeCanExecute();
                });
            }
        }
        public Command ApplyCommand { get; }
        int SelectionStart { get; set; }
        int SelectionLength { get; set; }
        async void Apply() {
            // Rechecks the CanExecute condition before writing the link.
            if(string.IsNullOrEmpty(Text) || string.IsNullOrEmpty(Url)) {
                return;
            }
            var range = new HtmlSelectionRange(SelectionStart, SelectionLength);
            var hyperlink = new HtmlHyperlink(Text, Url, range);
            await HtmlEdit.SetHyperlinkAsync(hyperlink, range);
            HtmlEdit?.FormTracker?.CloseAsync();
        }
        protected override void OnAttachHtmlEdit(HtmlEdit htmlEdit) {
            base.OnAttachHtmlEdit(htmlEdit);
            if(htmlEdit.SelectedTextHyperlink != null) {
                Text = htmlEdit.SelectedTextHyperlink.Text;
                Url = htmlEdit.SelectedTextHyperlink.Url;
            } else {
                Text = htmlEdit.SelectedText;
            }
            // The range is captured at attach time, so Apply targets the selection as it was when
            // the form opened.
            SelectionStart = htmlEdit.SelectionRange.Start;
            SelectionLength = htmlEdit.SelectionRange.Length;
        }
    }
}
