/*
 * A tab item exposes header text, header icon and content view as bindable properties and hands
 * them to the base class through the internal Get overrides. A HotReloadHelper is rebuilt for each
 * new parent and cleared when the parent goes away. Content changes and visual-tree child queries
 * pass through that helper when one is present.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
namespace DevExpress.Maui.Controls {
    [ContentProperty("Content")]
    public class TabViewItem : TabItem, IVisualTreeElement {
        internal static void Init() { }
        static void ContentChanged(BindableObject bindable, object oldValue, object newValue) {
            ((TabViewItem)bindable).OnContentChanged(oldValue as View, newValue as View);
        }
        public static readonly BindableProperty ContentProperty = BindingUtils.Instance.CreateBindableProperty<TabViewItem, View>(o => o.Content, null, propertyChanged: ContentChanged);
        public string HeaderText { get { return (string)GetValue(HeaderTextProperty); } set { SetValue(HeaderTextProperty, value); } }
        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource HeaderIcon { get { return (ImageSource)GetValue(HeaderIconProperty); } set { SetValue(HeaderIconProperty, value); } }
        public View Content { get { return (View)GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }

        public static readonly BindableProperty HeaderTextProperty = BindingUtils.Instance.CreateBindableProperty<TabViewItem, string>(o => o.HeaderText, null);
        public static readonly BindableProperty HeaderIconProperty = BindingUtils.Instance.CreateBindableProperty<TabViewItem, ImageSource>(o => o.HeaderIcon, null);

        public TabViewItem()
        {
        }

        /// <summary>
        /// The helper is null until a parent is assigned and again after the parent is removed, so
        /// every use of it checks for null first.
        /// </summary>
        HotReloadHelper hotReloadHelper;

        void OnContentChanged(View oldView, View newView) {
            // Content set before the item has a parent is not reported to any helper.
            if(hotReloadHelper != null) hotReloadHelper.OnChildChanged(oldView, newView);
        }
        internal override VisualElement GetContent() {
            return Content;
        }
        internal override string GetHeaderText() {
            return HeaderText;
        }
        internal override ImageSource GetHeaderIcon() {
            return HeaderIcon;
        }

        IReadOnlyList<IVisualTreeElement> IVisualTreeElement.GetVisualChildren() {
            // Without a helper, the item reports an empty list of visual children rather than
            // null.
            return hotReloadHelper?.GetVisualChildren() ?? System.Array.Empty<IVisualTreeElement>();
        }

        /// <summary>
        /// Only static fields declared on TabItem itself are read, so this type's ContentProperty,
        /// HeaderTextProperty and HeaderIconProperty are not in the list. The list is built once,
        /// when the type is initialized.
        /// </summary>
        internal static readonly IEnumerable<string> AppearancePropertyNames = typeof(TabItem).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
            .Where(x => x.FieldType == typeof(BindableProperty)).Select(x => ((BindableProperty)x.GetValue(null)).PropertyName).ToList();

        protected override void OnParentChanged()
        {
            base.OnParentChanged();
            // A new helper is built on every parent change so that it always refers to the current
            // parent. The previous helper is dropped, not reused.
            if (Parent != null)
                hotReloadHelper = new HotReloadHelper(Parent);
            else
                hotReloadHelper = null;
        }
    }
}
