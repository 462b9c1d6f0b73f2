// Stand-in for Controls.UserDialogs.Maui's UserDialogs (package not served here): alerts go to the current page's DisplayAlert, loading text to the console.
namespace Controls.UserDialogs.Maui;

public class UserDialogs
{
    public static UserDialogs Instance { get; } = new();

    /// <summary>
    /// Writes "[loading] message" when shown; the loading ends when the result is disposed.
    /// </summary>
    public IDisposable Loading(string message = null, Action onCancel = null, bool show = true, MaskType? maskType = null)
    {
        if (show)
            Console.Out.WriteLine($"[loading] {message}");
        return new Hide();
    }

    public Task AlertAsync(string message, string title = null, string okText = null, string icon = null, CancellationToken? cancelToken = null) =>
        CurrentPage().DisplayAlertAsync(title, message, okText ?? "OK");

    /// <summary>
    /// The page the user sees: the top modal page, else the shell's current page, else the window's page.
    /// </summary>
    static Page CurrentPage()
    {
        Page page = Application.Current.Windows[0].Page;
        IReadOnlyList<Page> modals = page.Navigation.ModalStack;
        if (modals.Count > 0)
            return modals[modals.Count - 1];
        return page is Shell shell ? shell.CurrentPage : page;
    }

    sealed class Hide : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
