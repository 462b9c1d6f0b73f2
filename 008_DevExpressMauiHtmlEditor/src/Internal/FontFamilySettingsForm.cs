/*
 * Builds the font-family picker that the form tracker shows. It is a single-selection collection
 * view whose items come from the view model's FontFamilies, and its selection is bound two-way to
 * FontFamily, so tapping a row writes the chosen family back. Selected rows use a second template
 * that adds a check mark docked on the right.
 */
using System.Windows.Input;
using DevExpress.Maui.CollectionView;
using DevExpress.Maui.Core;
using DevExpress.Maui.Editors;

namespace DevExpress.Maui.HtmlEditor.Internal;
public class FontFamilySettingsForm : Grid, IHtmlEditForm {
    public FontFamilySettingsForm() {
        CreateForm();
    }
    private FontFamilySettingsViewModel ViewModel { get => (FontFamilySettingsViewModel)BindingContext; }
    public string Title { get => HtmlEditLocalizer.GetString(HtmlEditStringId.SelectFontFamily); }
    /// <summary>
    /// The tracker reads this to put the view model's apply command on the page toolbar. It needs a
    /// BindingContext to be set first, because ViewModel is only a cast of it.
    /// </summary>
    ICommand IHtmlEditForm.ApplyCommand { get => ViewModel.ApplyCommand; }
    void CreateForm() {
        this.Padding = new Thickness(0, 10, 0, 10);
        var collectionView = new DXCollectionView {
            SelectionMode = SelectionMode.Single,
            ItemTemplate = new DataTemplate(() => GetCollectionViewItemView(false)),
            SelectedItemTemplate = new DataTemplate(() => GetCollectionViewItemView(true))
        };
        collectionView.SetBinding(DXCollectionView.ItemsSourceProperty, "FontFamilies");
        collectionView.SetBinding(DXCollectionView.SelectedItemProperty, new Binding("FontFamily", BindingMode.TwoWay));
        Add(collectionView);
    }
    DXDockLayout GetCollectionViewItemView(bool isSelectedItem) {
        var layout = new DXDockLayout();
        var label = new Label { Margin = new Thickness(10, 10) };
        // Path "." binds the label to the item itself.
        label.SetBinding(Label.TextProperty, ".");
        label.FontSize = 14;
        label.TextColor = ThemeManager.Theme.Scheme.OnSurface;
        layout.Children.Add(label);
        // Only the selected-item template gets the tinted check image, docked to the right edge.
        if(isSelectedItem) {
            var image = new DXImage { Source = new FileImageSource { File = "dxre_check.png" }, IsVisible = true };
            image.TintColor = ThemeManager.Theme.Scheme.OnSurface;
            image.HorizontalOptions = LayoutOptions.End;
            image.Margin = new Thickness(0, 0, 10, 0);
            DXDockLayout.SetDock(image, Dock.Right);
            layout.Children.Add(image);
        }
        return layout;
    }
}
