using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.Core.Internal {
    public static class ElementExtensions {
        /// <summary>
        /// The element's ancestors, nearest first.
        /// </summary>
        public static IEnumerable<Element> GetParents(this Element element) {
            for(Element parent = element.Parent; parent != null; parent = parent.Parent)
                yield return parent;
        }

        /// <summary>
        /// Completes when the page is navigated away from by being popped or removed from the
        /// navigation stack; pushing another page over it does not complete the task.
        /// </summary>
        public static Task WaitForCloseAsync(this Page page) {
            var completion = new TaskCompletionSource();
            void OnNavigatedFrom(object sender, NavigatedFromEventArgs e) {
                if(e.NavigationType == NavigationType.Push || e.NavigationType == NavigationType.Insert) return;
                page.NavigatedFrom -= OnNavigatedFrom;
                completion.TrySetResult();
            }
            page.NavigatedFrom += OnNavigatedFrom;
            return completion.Task;
        }
    }
}
