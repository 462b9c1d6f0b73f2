// Stand-in for CommunityToolkit.Maui.Core.ExpandedChangedEventArgs (package not served here).
namespace CommunityToolkit.Maui.Core;

public class ExpandedChangedEventArgs : EventArgs
{
    public ExpandedChangedEventArgs(bool isExpanded) => IsExpanded = isExpanded;

    public bool IsExpanded { get; }
}
