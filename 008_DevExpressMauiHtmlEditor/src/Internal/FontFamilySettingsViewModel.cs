using System.Collections.Generic;
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.HtmlEditor.Internal {
    /// <summary>
    /// Backs FontFamilySettingsForm. The selection captured when the form opens gets the chosen
    /// font: choosing a row applies it and closes the form, and so does ApplyCommand for the
    /// current choice.
    /// </summary>
    public class FontFamilySettingsViewModel : HtmlEditViewModelBase {
        static readonly IList<string> DefaultFontFamilies = new[] {
            "Arial", "Courier New", "Georgia", "Tahoma", "Times New Roman", "Trebuchet MS", "Verdana"
        };

        public FontFamilySettingsViewModel() {
            ApplyCommand = new Command(Apply);
        }

        public IList<string> FontFamilies => DefaultFontFamilies;
        public string FontFamily {
            get => GetValue<string>();
            set => SetValue(value, Apply);
        }
        public Command ApplyCommand { get; }
        HtmlSelectionRange SelectionRange { get; set; }

        async void Apply() {
            if(string.IsNullOrEmpty(FontFamily) || HtmlEdit == null)
                return;
            var htmlEdit = HtmlEdit;
            await htmlEdit.SetFontFamilyAsync(FontFamily, SelectionRange);
            htmlEdit.FormTracker?.CloseAsync();
        }

        protected override void OnAttachHtmlEdit(HtmlEdit htmlEdit) {
            base.OnAttachHtmlEdit(htmlEdit);
            SetValue(htmlEdit.SelectedTextFontFamily, nameof(FontFamily));
            SelectionRange = htmlEdit.SelectionRange;
        }
    }
}
