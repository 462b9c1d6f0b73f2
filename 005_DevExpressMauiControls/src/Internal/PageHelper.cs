/*
 * Attaches a page to the nearest Page or Application at or above a given element, and finds a
 * binding context by walking the Parent chain upward.
 */
using Microsoft.Maui.Controls;


namespace DevExpress.Maui.Controls.Internal {
    public static class PageHelper {
        public static void SetPageParent(Page page, Element tabView) {
            Element parent = tabView;
            while(parent != null && !(parent is Page || parent is Application))
                parent = parent.Parent;
            if(parent != null) {
                if(parent is Page || parent is Application)
                    page.Parent = parent;

            }
            // Only an empty context is filled, so a context already set on the page is kept.
            if(page.BindingContext == null)
                page.BindingContext = tabView.BindingContext;
        }
        public static object FindBindingContext(Element element) {
            while(element != null && element.BindingContext == null)
                element = element.Parent;
            return element?.BindingContext;
        }
    }
}
