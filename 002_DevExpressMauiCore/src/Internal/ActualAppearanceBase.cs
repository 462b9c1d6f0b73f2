using Microsoft.Maui.Controls;

namespace DevExpress.Maui.Core.Internal {
    /// <summary>
    /// Colours and sizes a control resolves for the parts it builds, read from its element.
    /// </summary>
    public abstract class ActualAppearanceBase : BindableObject {
        readonly DXViewBase element;

        protected ActualAppearanceBase(DXViewBase element) {
            this.element = element;
        }

        protected virtual DXViewBase Element => element;
    }
}
