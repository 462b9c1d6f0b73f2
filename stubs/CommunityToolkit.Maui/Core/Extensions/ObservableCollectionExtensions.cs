// Stand-in for CommunityToolkit.Maui.Core.Extensions' ToObservableCollection (package not served here).
using System.Collections.ObjectModel;

namespace CommunityToolkit.Maui.Core.Extensions;

public static class ObservableCollectionExtensions
{
    public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> collection) => new(collection);
}
