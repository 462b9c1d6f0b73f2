using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.Core.Internal {
    /// <summary>
    /// Tracks the children an element reports to the visual tree and tells the visual diagnostics
    /// (used by live-editing tools) about each change, under the given parent.
    /// </summary>
    public class HotReloadHelper {
        readonly Element parent;
        readonly List<IVisualTreeElement> children = new List<IVisualTreeElement>();

        public HotReloadHelper(Element parent) {
            this.parent = parent;
        }

        public void OnChildChanged(Element oldChild, Element newChild) {
            int index = children.IndexOf(oldChild);
            if(index >= 0) {
                children.RemoveAt(index);
                VisualDiagnostics.OnChildRemoved(parent, oldChild, index);
            }
            if(newChild != null) {
                children.Add(newChild);
                VisualDiagnostics.OnChildAdded(parent, newChild);
            }
        }
        public IReadOnlyList<IVisualTreeElement> GetVisualChildren() {
            return children;
        }
    }
}
