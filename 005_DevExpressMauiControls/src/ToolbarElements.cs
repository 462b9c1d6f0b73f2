/*
 * Builds a toolbar out of pages of items. Buttons, toggle buttons, separators and colour selectors
 * are items, and every item carries a Placement. A ToolbarPage keeps its Items as logical children
 * and reports them as visual children sorted by placement. DXToolbar sorts its own Items: pages
 * become entries of Pages, and every other item is copied onto DefaultPage. It shows only
 * SelectedPage, adding a shared back button when that page is not the default and allows one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.Controls {
    /// <summary>
    /// Left items are pinned before the others and Right items after them.
    /// </summary>
    public enum ToolbarItemPlacement { Default, Left, Right }

    public abstract class ToolbarElementBase : View {
        /// <summary>
        /// Placement is set on each item; ToolbarPage reads it only when it orders its visual
        /// children.
        /// </summary>
        public static readonly BindableProperty PlacementProperty = new BPRegistrar<ToolbarElementBase>().Create(nameof(Placement), ToolbarItemPlacement.Default);
        public ToolbarItemPlacement Placement { get => (ToolbarItemPlacement)GetValue(PlacementProperty); set => SetValue(PlacementProperty, value); }
    }

    public class ToolbarSeparator : ToolbarElementBase {
    }

    /// <summary>
    /// A click runs Command with CommandParameter. Content is usually text; a View given as
    /// Content is shown as the button's child.
    /// </summary>
    public class ToolbarButton : ToolbarElementBase, IButton, IVisualTreeElement {
        static readonly BPRegistrar<ToolbarButton> BP = new BPRegistrar<ToolbarButton>();

        /// <summary>
        /// Content is typed as object, so it can hold text or a View; only a View becomes a child.
        /// </summary>
        public static readonly BindableProperty ContentProperty = BP.Create<object>(nameof(Content), changed: (x, ov, nv) => x.OnContentChanged(ov, nv));
        public static readonly BindableProperty IconProperty = BP.Create<ImageSource>(nameof(Icon));
        public static readonly BindableProperty CommandProperty = BP.Create<ICommand>(nameof(Command));
        public static readonly BindableProperty CommandParameterProperty = BP.Create<object>(nameof(CommandParameter));

        public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public ImageSource Icon { get => (ImageSource)GetValue(IconProperty); set => SetValue(IconProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        /// <summary>
        /// A non-View value, such as a string, is never added to the logical tree, so nothing needs
        /// to be removed when it is replaced.
        /// </summary>
        void OnContentChanged(object oldContent, object newContent) {
            if(oldContent is View oldView) RemoveLogicalChild(oldView);
            if(newContent is View newView) AddLogicalChild(newView);
        }

        /// <summary>
        /// Unlike SimpleButton, this button raises no event: its command is the only effect of a
        /// click.
        /// </summary>
        void IButton.Clicked() {
            if(!IsEnabled) return;
            ICommand command = Command;
            object parameter = CommandParameter;
            if(command != null && command.CanExecute(parameter))
                command.Execute(parameter);
        }
        void IButton.Pressed() { }
        void IButton.Released() { }
        /// <summary>
        /// The button exposes no padding, border or rounding of its own to the handler.
        /// </summary>
        Thickness IPadding.Padding => default;
        Color IButtonStroke.StrokeColor => null;
        double IButtonStroke.StrokeThickness => 0;
        int IButtonStroke.CornerRadius => 0;

        IReadOnlyList<IVisualTreeElement> IVisualTreeElement.GetVisualChildren() {
            // Only View content is reported as a visual child; text content yields an empty list.
            return Content is View view ? new IVisualTreeElement[] { view } : Array.Empty<IVisualTreeElement>();
        }
    }

    /// <summary>
    /// A click runs the command but does not flip IsChecked itself: the checked state comes from
    /// the owner of the command, through a binding or by setting IsChecked.
    /// </summary>
    public class ToolbarToggleButton : ToolbarButton {
        public static readonly BindableProperty IsCheckedProperty = new BPRegistrar<ToolbarToggleButton>().Create<bool>(nameof(IsChecked));
        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
    }

    /// <summary>
    /// Shows SelectedColor, which its owner keeps up to date; Command is the command a picked
    /// colour is passed to.
    /// </summary>
    public class ToolbarColorSelector : ToolbarElementBase {
        static readonly BPRegistrar<ToolbarColorSelector> BP = new BPRegistrar<ToolbarColorSelector>();

        /// <summary>
        /// SelectedColor is not changed here when a colour is picked; it keeps whatever value its
        /// owner sets.
        /// </summary>
        public static readonly BindableProperty SelectedColorProperty = BP.Create<Color>(nameof(SelectedColor));
        public static readonly BindableProperty CommandProperty = BP.Create<ICommand>(nameof(Command));

        public Color SelectedColor { get => (Color)GetValue(SelectedColorProperty); set => SetValue(SelectedColorProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
    }

    /// <summary>
    /// A set of toolbar items shown together. Items are logical children, so their bindings
    /// follow the page's BindingContext; they are shown Left ones first and Right ones last.
    /// </summary>
    [ContentProperty(nameof(Items))]
    public class ToolbarPage : ToolbarElementBase, IVisualTreeElement {
        static readonly BPRegistrar<ToolbarPage> BP = new BPRegistrar<ToolbarPage>();

        public static readonly BindableProperty NameProperty = BP.Create<string>(nameof(Name));
        /// <summary>
        /// A page other than the toolbar's default page gets a back button that returns to the
        /// default page.
        /// </summary>
        public static readonly BindableProperty ShowBackButtonProperty = BP.Create(nameof(ShowBackButton), true);

        public string Name { get => (string)GetValue(NameProperty); set => SetValue(NameProperty, value); }
        public bool ShowBackButton { get => (bool)GetValue(ShowBackButtonProperty); set => SetValue(ShowBackButtonProperty, value); }
        /// <summary>
        /// Items is created once and never replaced, so the handler attached in the constructor
        /// sees every change.
        /// </summary>
        public ObservableCollection<ToolbarElementBase> Items { get; } = new ObservableCollection<ToolbarElementBase>();

        /// <summary>
        /// Snapshot of Items as of the last sync, kept so that removed items can be found after the
        /// collection has changed.
        /// </summary>
        readonly List<ToolbarElementBase> children = new List<ToolbarElementBase>();

        public ToolbarPage() {
            Items.CollectionChanged += (s, e) => UpdateChildren();
        }
        /// <summary>
        /// Any change, including Reset, is handled by comparing the snapshot with the current Items
        /// rather than by reading the event's arguments.
        /// </summary>
        void UpdateChildren() {
            foreach(var item in children.Where(x => !Items.Contains(x)))
                RemoveLogicalChild(item);
            foreach(var item in Items.Where(x => !children.Contains(x)))
                AddLogicalChild(item);
            // The snapshot is rebuilt only after both passes, because each pass reads the old
            // snapshot.
            children.Clear();
            children.AddRange(Items);
        }

        static int PlacementOrder(ToolbarElementBase item) {
            // Left maps to 0, Default to 1 and Right to 2.
            return item.Placement == ToolbarItemPlacement.Left ? 0 : item.Placement == ToolbarItemPlacement.Right ? 2 : 1;
        }
        IReadOnlyList<IVisualTreeElement> IVisualTreeElement.GetVisualChildren() {
            // OrderBy is stable, so items with the same placement keep their order in Items: [A
            // Right, B Default, C Left] is shown as C, B, A.
            return Items.OrderBy(PlacementOrder).ToList<IVisualTreeElement>();
        }
    }

    /// <summary>
    /// Shows one page at a time, SelectedPage, which starts as DefaultPage; a null SelectedPage
    /// shows nothing. Pages added to Items become pages of the toolbar, any other item added to
    /// Items lands on DefaultPage.
    /// </summary>
    [ContentProperty(nameof(Items))]
    public class DXToolbar : View, IVisualTreeElement {
        static readonly BPRegistrar<DXToolbar> BP = new BPRegistrar<DXToolbar>();

        /// <summary>
        /// TwoWay lets a binding follow page changes, including the one made by the back button.
        /// </summary>
        public static readonly BindableProperty SelectedPageProperty = BP.Create<ToolbarPage>(nameof(SelectedPage), mode: BindingMode.TwoWay);
        public static readonly BindableProperty AnimationDurationProperty = BP.Create<TimeSpan>(nameof(AnimationDuration));

        public ToolbarPage SelectedPage { get => (ToolbarPage)GetValue(SelectedPageProperty); set => SetValue(SelectedPageProperty, value); }
        public TimeSpan AnimationDuration { get => (TimeSpan)GetValue(AnimationDurationProperty); set => SetValue(AnimationDurationProperty, value); }
        public ObservableCollection<ToolbarElementBase> Items { get; } = new ObservableCollection<ToolbarElementBase>();
        public ReadOnlyObservableCollection<ToolbarPage> Pages { get; }
        /// <summary>
        /// DefaultPage is created in the constructor and never replaced, so it is always the first
        /// entry of Pages.
        /// </summary>
        public ToolbarPage DefaultPage { get; }

        /// <summary>
        /// Pages wraps this collection read-only, so only UpdatePages changes the page list.
        /// </summary>
        readonly ObservableCollection<ToolbarPage> pages = new ObservableCollection<ToolbarPage>();
        readonly ToolbarButton backButton;

        public DXToolbar() {
            DefaultPage = new ToolbarPage();
            pages.Add(DefaultPage);
            Pages = new ReadOnlyObservableCollection<ToolbarPage>(pages);
            AddLogicalChild(DefaultPage);
            // The back button belongs to the toolbar, not to any page, and its command always
            // returns to DefaultPage.
            backButton = new ToolbarButton { Command = new Command(() => SelectedPage = DefaultPage) };
            AddLogicalChild(backButton);
            SelectedPage = DefaultPage;
            // The handler is attached last, so the constructor's own setup does not trigger a
            // sync.
            Items.CollectionChanged += (s, e) => UpdatePages();
        }

        void UpdatePages() {
            // DefaultPage is always prepended and filtered out of Items, so it stays at index 0
            // and is never removed, even when it is added to Items itself.
            var newPages = Items.OfType<ToolbarPage>().Where(x => x != DefaultPage).Prepend(DefaultPage).ToList();
            // ToList copies the pages to remove first, because removing them while enumerating the
            // same collection would throw.
            foreach(var page in pages.Where(x => !newPages.Contains(x)).ToList()) {
                pages.Remove(page);
                RemoveLogicalChild(page);
            }
            // New pages are appended, so pages already present keep their positions in Pages.
            foreach(var page in newPages.Where(x => !pages.Contains(x))) {
                pages.Add(page);
                AddLogicalChild(page);
            }
            // Every item that is not a page goes onto DefaultPage, in the same order as in Items.
            var defaultItems = Items.Where(x => x is not ToolbarPage).ToList();
            // The page is rebuilt only when its items differ, which avoids clearing and re-adding
            // items on changes that affect only pages.
            if(!DefaultPage.Items.SequenceEqual(defaultItems)) {
                DefaultPage.Items.Clear();
                foreach(var item in defaultItems)
                    DefaultPage.Items.Add(item);
            }
        }

        IReadOnlyList<IVisualTreeElement> IVisualTreeElement.GetVisualChildren() {
            ToolbarPage page = SelectedPage;
            if(page == null) return Array.Empty<IVisualTreeElement>();
            // The back button comes before the page in the list and is shown for every page except
            // DefaultPage, unless that page sets ShowBackButton to false.
            if(page != DefaultPage && page.ShowBackButton)
                return new IVisualTreeElement[] { backButton, page };
            return new IVisualTreeElement[] { page };
        }
    }
}
