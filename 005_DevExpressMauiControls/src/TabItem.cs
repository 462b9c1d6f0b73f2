using Microsoft.Maui.Controls;

namespace DevExpress.Maui.Controls {
    /// <summary>
    /// Order matters: TabItemLength accepts only the first three values.
    /// </summary>
    public enum TabItemLengthUnitType { Absolute, Auto, Star }

    /// <summary>
    /// Order matters: TabHeaderLength accepts only the first two values.
    /// </summary>
    public enum TabHeaderUnitType { Absolute, Auto }

    /// <summary>
    /// One tab of a tab control: the view it shows and the text and icon of its header.
    /// </summary>
    public abstract class TabItem : Element {
        internal abstract VisualElement GetContent();
        internal abstract string GetHeaderText();
        internal abstract ImageSource GetHeaderIcon();
    }
}
