/*
 * Hyperlink form with two labeled text editors bound two-way to the view model's Url and Text,
 * with the address placed first. The form tracker reads its title and apply command.
 */
using System.Windows.Input;
using DevExpress.Maui.Core;
using DevExpress.Maui.Editors;

namespace DevExpress.Maui.HtmlEditor.Internal;
public class HyperlinkSettingView : VerticalStackLayout, IHtmlEditForm {
    public HyperlinkSettingView() {
        CreateForm();
    }
    HyperlinkSettingViewModel ViewModel { get => (HyperlinkSettingViewModel)BindingContext; }
    public string Title { get => HtmlEditLocalizer.GetString(HtmlEditStringId.InsertHyperlink_Title); }
    /// <summary>
    /// Needs a HyperlinkSettingViewModel as BindingContext, because ViewModel only casts it.
    /// </summary>
    public ICommand ApplyCommand { get => ViewModel.ApplyCommand; }
    void CreateForm() {
        Padding = 24;
        var textEdit = new TextEdit();
        var hrefEdit = new TextEdit();
        Spacing = 24;
        textEdit.LabelText = HtmlEditLocalizer.GetString(HtmlEditStringId.InsertHyperlink_LinkName);
        hrefEdit.LabelText = HtmlEditLocalizer.GetString(HtmlEditStringId.InsertHyperlink_LinkAddress);
        textEdit.SetBinding(TextEdit.TextProperty, new Binding("Text", BindingMode.TwoWay));
        hrefEdit.SetBinding(TextEdit.TextProperty, new Binding("Url", BindingMode.TwoWay));
        Add(hrefEdit);
        Add(textEdit);
    }
}
