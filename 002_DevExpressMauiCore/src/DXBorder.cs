/*
 * Hosts one content item. Any change to Content, ContentTemplate or ContentTemplateSelector pushes
 * all three values to a bundle connector. A content connector built on that bundle supplies the
 * ActualView, and measure and arrange pass straight through to it. With no actual view, the border
 * measures as an empty size and arranges nothing.
 */
namespace DevExpress.Maui.Core {
    using DevExpress.Maui.Core.Internal;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Graphics;

    [ContentProperty("Content")]
    public class DXBorder : DXViewBase {
        public static readonly BindableProperty ContentProperty = new BPRegistrar<DXBorder>()
        .Create<object>("Content", null, (x, ov, nv) => x.UpdateContentBundleConnector(), mode: BindingMode.OneWay);
        public object Content {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }
        public static readonly BindableProperty ContentTemplateProperty = new BPRegistrar<DXBorder>()
            .Create<DataTemplate>("ContentTemplate", null, (x, ov, nv) => x.UpdateContentBundleConnector(), mode: BindingMode.OneWay);
        public DataTemplate ContentTemplate {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }
        public static readonly BindableProperty ContentTemplateSelectorProperty = new BPRegistrar<DXBorder>()
            .Create<DataTemplateSelector>("ContentTemplateSelector", null, (x, ov, nv) => x.UpdateContentBundleConnector(), mode: BindingMode.OneWay);
        public DataTemplateSelector ContentTemplateSelector {
            get { return (DataTemplateSelector)GetValue(ContentTemplateSelectorProperty); }
            set { SetValue(ContentTemplateSelectorProperty, value); }
        }

        protected internal DXContentBundleConnector ContentBundleConnector {
            get {
                // Both connectors are assigned only in OnBeforeCtor, and this getter runs
                // EnsureCtor before returning the field.
                EnsureCtor();
                return contentBundleConnector;
            }
        }
        DXContentBundleConnector contentBundleConnector;

        protected internal DXContentConnector ContentConnector {
            get {
                EnsureCtor();
                return contentConnector;
            }
        }
        DXContentConnector contentConnector;


        protected override void OnBeforeCtor() {
            base.OnBeforeCtor();
            contentBundleConnector = new DXContentBundleConnector(this);
            // The content connector is built from the bundle connector, so the bundle must be
            // created on the line above first.
            contentConnector = new DXContentConnector(this, contentBundleConnector);
        }


        /// <summary>
        /// All three values are re-sent on every change, so changing one property refreshes the
        /// full set. An override that skips this base call stops the forwarding.
        /// </summary>
        protected virtual void UpdateContentBundleConnector() {
            ContentBundleConnector.Content = Content;
            ContentBundleConnector.ContentTemplate = ContentTemplate;
            ContentBundleConnector.ContentTemplateSelector = ContentTemplateSelector;
        }

        protected override Size MeasureCore(Size s) {
            // Returns Size(0, 0) when there is nothing to show.
            if (ContentConnector.ActualView == null) return new Size();
            return MeasureChild(ContentConnector.ActualView, s);
        }

        protected override void ArrangeCore(Rect bounds) {
            // With no view, arranging is skipped rather than failing.
            if (ContentConnector.ActualView == null) return;
            ArrangeChild(ContentConnector.ActualView, bounds);
        }
    }
}
