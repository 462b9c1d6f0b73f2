// Stand-in for CommunityToolkit.Maui.Views.Popup (package not served here): a view shown on a modal page until it is closed.
namespace CommunityToolkit.Maui.Views;

public class Popup : ContentView
{
    INavigation? navigation;
    ContentPage? page;

    /// <summary>
    /// Puts the popup on a modal page over the owner, where the screen finds it among the modal pages.
    /// </summary>
    internal void Show(Page owner)
    {
        navigation = owner.Navigation;
        page = new ContentPage { Content = this };
        _ = navigation.PushModalAsync(page, false);
        // A popup is no page of the app's navigation: a shell navigation started under it closes
        // it first, else Shell would push the next page over the popup's modal page.
        if (Shell.Current is Shell shell)
        {
            async void Navigating(object? sender, ShellNavigatingEventArgs e)
            {
                shell.Navigating -= Navigating;
                if (page == null)
                    return;
                ShellNavigatingDeferral deferral = e.GetDeferral();
                await CloseAsync();
                deferral.Complete();
            }
            shell.Navigating += Navigating;
        }
    }

    public void Close() => _ = CloseAsync();

    /// <summary>
    /// Takes the popup's page off the screen. A popup that is not shown, or whose page a navigation
    /// already removed, has nothing to close.
    /// </summary>
    public async Task CloseAsync(object? result = null, CancellationToken token = default)
    {
        token.ThrowIfCancellationRequested();
        ContentPage? shown = page;
        page = null;
        if (shown == null)
            return;

        IReadOnlyList<Page> modals = navigation!.ModalStack;
        if (modals.Count > 0 && modals[modals.Count - 1] == shown)
            await navigation.PopModalAsync(false);
        shown.Content = null;
    }
}
