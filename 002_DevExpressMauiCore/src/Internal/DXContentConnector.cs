using System;
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.Core.Internal {
    /// <summary>
    /// Holds a view's content settings (Content, ContentTemplate, ContentTemplateSelector) and
    /// reports each change.
    /// </summary>
    public class DXContentBundleConnector {
        object content;
        DataTemplate contentTemplate;
        DataTemplateSelector contentTemplateSelector;

        public DXContentBundleConnector(DXViewBase owner) {
            Owner = owner;
        }

        public DXViewBase Owner { get; }
        public object Content {
            get => content;
            set => Set(ref content, value);
        }
        public DataTemplate ContentTemplate {
            get => contentTemplate;
            set => Set(ref contentTemplate, value);
        }
        public DataTemplateSelector ContentTemplateSelector {
            get => contentTemplateSelector;
            set => Set(ref contentTemplateSelector, value);
        }
        public event EventHandler Changed;

        void Set<T>(ref T field, T value) {
            if(Equals(field, value)) return;
            field = value;
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Turns a content bundle into the view the owner shows, and keeps that view among the
    /// owner's visual children: a View is shown as it is; other content goes through the
    /// template (the selector's choice if no template is set) with the content as the binding
    /// context; content without a template is shown as text in a Label.
    /// </summary>
    public class DXContentConnector {
        readonly DXViewBase owner;
        readonly DXContentBundleConnector bundle;
        Label textView;

        public DXContentConnector(DXViewBase owner, DXContentBundleConnector bundle) {
            this.owner = owner;
            this.bundle = bundle;
            bundle.Changed += (s, e) => Update();
        }

        public View ActualView { get; private set; }
        /// <summary>
        /// The Label made for text content, or null when the content is shown otherwise.
        /// </summary>
        public Label TextView => ActualView == textView ? textView : null;
        public event EventHandler ActualViewChanged;

        void Update() {
            View view = CreateView();
            if(view != ActualView) {
                if(ActualView != null) owner.VisualChildrenCore.Remove(ActualView);
                ActualView = view;
                if(view != null) owner.VisualChildrenCore.Add(view);
            }
            owner.InvalidateMeasureFromChild();
            ActualViewChanged?.Invoke(this, EventArgs.Empty);
        }
        View CreateView() {
            object content = bundle.Content;
            if(content is View view) return view;
            DataTemplate template = bundle.ContentTemplate ?? bundle.ContentTemplateSelector;
            if(template is DataTemplateSelector selector)
                template = selector.SelectTemplate(content, owner);
            if(template != null) {
                var created = (View)template.CreateContent();
                if(content != null) created.BindingContext = content;
                return created;
            }
            if(content == null) return null;
            textView ??= new Label();
            textView.Text = content.ToString();
            return textView;
        }
    }
}
