// Stand-in for CommunityToolkit.Maui's page extension that shows a popup (package not served here).
namespace CommunityToolkit.Maui.Views;

public static class PopupExtensions
{
    public static void ShowPopup(this Page page, Popup popup) => popup.Show(page);
}
