using System.Windows.Input;

namespace DevExpress.Maui.HtmlEditor.Internal {
    /// <summary>
    /// A settings form the editor shows: its page title, and the command of the page's apply
    /// button (null when the form applies each choice itself).
    /// </summary>
    public interface IHtmlEditForm {
        string Title { get; }
        ICommand ApplyCommand { get; }
    }

    /// <summary>
    /// A toolbar item that takes its state from the editor's selection.
    /// </summary>
    public interface IHtmlToolbarItem {
        void UpdateState(HtmlEdit edit);
    }
}
