/*
 * Base for the form view models. Assigning HtmlEdit calls OnDetachHtmlEdit with the previous
 * editor and then OnAttachHtmlEdit with the new one, skipping whichever is null.
 */
namespace DevExpress.Maui.HtmlEditor.Internal {
    public abstract class HtmlEditViewModelBase : Core.BindableBase {
        public HtmlEdit HtmlEdit{
            get => GetValue<HtmlEdit>();
            set => SetValue<HtmlEdit>(value, (ov, nv) => {
                if(ov != null) {
                    OnDetachHtmlEdit(ov);
                }
                if(nv != null) {
                    OnAttachHtmlEdit(nv);
                }
            });
        }
        protected virtual void OnAttachHtmlEdit(HtmlEdit htmlEdit) {
        }
        protected virtual void OnDetachHtmlEdit(HtmlEdit htmlEdit) {
        }
    }
}
