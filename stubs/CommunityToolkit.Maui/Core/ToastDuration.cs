// Stand-in for CommunityToolkit.Maui.Core.ToastDuration (package not served here).
namespace CommunityToolkit.Maui.Core;

public enum ToastDuration
{
    Short
}
