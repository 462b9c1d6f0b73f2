using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using DevExpress.Maui.CollectionView.Internal;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.CollectionView {
    public class CollectionViewGestureEventArgs : EventArgs {
        public CollectionViewGestureEventArgs(object item) {
            Item = item;
        }
        public object Item { get; }
    }

    public class CollectionViewSelectionChangedEventArgs : EventArgs {
        public CollectionViewSelectionChangedEventArgs(IReadOnlyList<object> addedItems, IReadOnlyList<object> removedItems) {
            AddedItems = addedItems;
            RemovedItems = removedItems;
        }
        public IReadOnlyList<object> AddedItems { get; }
        public IReadOnlyList<object> RemovedItems { get; }
    }

    /// <summary>
    /// List of the items of ItemsSource, one view a row, each made from ItemTemplate (or from
    /// SelectedItemTemplate while the item is selected) with the item as its BindingContext. The
    /// rows are logical and visual children, in list order, and follow the changes of a source
    /// (and of its groups) that reports them. A row's view is kept while its item and template
    /// stay the same. With IsItemsSourceGrouped, each entry of the source is a group of items: a
    /// header row (a GroupItemView) comes before the group's items, and tapping it collapses or
    /// expands the group.
    /// </summary>
    public class DXCollectionView : View, IVisualTreeElement {
        static readonly BPRegistrar<DXCollectionView> BP = new BPRegistrar<DXCollectionView>();

        public static readonly BindableProperty ItemsSourceProperty = BP.Create<IEnumerable>(nameof(ItemsSource), changed: (x, ov, nv) => x.OnItemsSourceChanged(ov, nv));
        public static readonly BindableProperty ItemTemplateProperty = BP.Create<DataTemplate>(nameof(ItemTemplate), changed: (x, ov, nv) => x.UpdateRows());
        public static readonly BindableProperty SelectedItemTemplateProperty = BP.Create<DataTemplate>(nameof(SelectedItemTemplate), changed: (x, ov, nv) => x.UpdateRows());
        public static readonly BindableProperty SelectionModeProperty = BP.Create(nameof(SelectionMode), SelectionMode.None, changed: (x, ov, nv) => x.OnSelectionModeChanged(nv));
        public static readonly BindableProperty SelectedItemProperty = BP.Create<object>(nameof(SelectedItem), changed: (x, ov, nv) => x.OnSelectedItemChanged(nv), mode: BindingMode.TwoWay);
        public static readonly BindableProperty SelectionChangedCommandProperty = BP.Create<ICommand>(nameof(SelectionChangedCommand));
        public static readonly BindableProperty TapCommandProperty = BP.Create<ICommand>(nameof(TapCommand));
        public static readonly BindableProperty IsPullToRefreshEnabledProperty = BP.Create<bool>(nameof(IsPullToRefreshEnabled));
        public static readonly BindableProperty IsScrollBarVisibleProperty = BP.Create(nameof(IsScrollBarVisible), true);
        public static readonly BindableProperty IsItemsSourceGroupedProperty = BP.Create<bool>(nameof(IsItemsSourceGrouped), changed: (x, ov, nv) => x.UpdateRows());

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public DataTemplate SelectedItemTemplate { get => (DataTemplate)GetValue(SelectedItemTemplateProperty); set => SetValue(SelectedItemTemplateProperty, value); }
        /// <summary>
        /// None: a tap selects nothing. Single: a tap selects the item alone. Multiple: a tap adds
        /// the item to the selection or takes it out.
        /// </summary>
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        /// <summary>
        /// Setting it from code selects that item alone; with several items selected it is the one
        /// selected last.
        /// </summary>
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        /// <summary>
        /// Runs with the same arguments as SelectionChanged.
        /// </summary>
        public ICommand SelectionChangedCommand { get => (ICommand)GetValue(SelectionChangedCommandProperty); set => SetValue(SelectionChangedCommandProperty, value); }
        /// <summary>
        /// The tap command runs with the item.
        /// </summary>
        public ICommand TapCommand { get => (ICommand)GetValue(TapCommandProperty); set => SetValue(TapCommandProperty, value); }
        public bool IsPullToRefreshEnabled { get => (bool)GetValue(IsPullToRefreshEnabledProperty); set => SetValue(IsPullToRefreshEnabledProperty, value); }
        public bool IsScrollBarVisible { get => (bool)GetValue(IsScrollBarVisibleProperty); set => SetValue(IsScrollBarVisibleProperty, value); }
        public bool IsItemsSourceGrouped { get => (bool)GetValue(IsItemsSourceGroupedProperty); set => SetValue(IsItemsSourceGroupedProperty, value); }

        public event EventHandler<CollectionViewGestureEventArgs> Tap;
        public event EventHandler<CollectionViewSelectionChangedEventArgs> SelectionChanged;

        class Row {
            public object Item;
            public DataTemplate Template;
            public View View;
            public bool IsGroup;
        }

        List<Row> rows = new List<Row>();
        readonly HashSet<object> collapsedGroups = new HashSet<object>();
        readonly List<INotifyCollectionChanged> watchedGroups = new List<INotifyCollectionChanged>();
        List<object> selectedItems = new List<object>();
        readonly Locker selectionLocker = new Locker();

        /// <summary>
        /// visibleIndex counts the rows, group headers included, as GetVisualChildren lists them.
        /// A tap on a disabled list does nothing; a tap on a group header only collapses or
        /// expands the group.
        /// </summary>
        public void ItemTap(int visibleIndex) {
            if(!IsEnabled) return;
            object item = rows[visibleIndex].Item;
            if(rows[visibleIndex].IsGroup) {
                if(!collapsedGroups.Remove(item))
                    collapsedGroups.Add(item);
                UpdateRows();
                return;
            }
            Tap?.Invoke(this, new CollectionViewGestureEventArgs(item));
            ExecuteCommand(TapCommand, item);
            if(SelectionMode == SelectionMode.Single)
                SetSelection(new List<object> { item });
            else if(SelectionMode == SelectionMode.Multiple) {
                var selection = selectedItems.ToList();
                if(!selection.Remove(item))
                    selection.Add(item);
                SetSelection(selection);
            }
        }
        /// <summary>
        /// Every row is realised and shown, so there is no viewport to move: the item is already
        /// on screen if it is in the list.
        /// </summary>
        public void ScrollToItem(object item, CollectionViewScrollLocation scrollLocation, bool animated) {
        }

        static void ExecuteCommand(ICommand command, object parameter) {
            if(command != null && command.CanExecute(parameter))
                command.Execute(parameter);
        }

        void SetSelection(List<object> selection) {
            var removed = selectedItems.Where(x => !selection.Contains(x)).ToList();
            var added = selection.Where(x => !selectedItems.Contains(x)).ToList();
            if(removed.Count == 0 && added.Count == 0) return;
            selectedItems = selection;
            selectionLocker.DoLockedAction(() => SelectedItem = selection.LastOrDefault());
            UpdateRows();
            var args = new CollectionViewSelectionChangedEventArgs(added, removed);
            SelectionChanged?.Invoke(this, args);
            ExecuteCommand(SelectionChangedCommand, args);
        }
        void OnSelectedItemChanged(object item) {
            if(selectionLocker.IsLocked) return;
            SetSelection(item == null ? new List<object>() : new List<object> { item });
        }
        void OnSelectionModeChanged(SelectionMode mode) {
            if(mode == SelectionMode.None)
                SetSelection(new List<object>());
            else if(mode == SelectionMode.Single && selectedItems.Count > 1)
                SetSelection(new List<object> { SelectedItem });
        }

        void OnItemsSourceChanged(IEnumerable oldSource, IEnumerable newSource) {
            if(oldSource is INotifyCollectionChanged oldNotify)
                oldNotify.CollectionChanged -= OnSourceCollectionChanged;
            if(newSource is INotifyCollectionChanged newNotify)
                newNotify.CollectionChanged += OnSourceCollectionChanged;
            UpdateRows();
        }
        void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            UpdateRows();
        }

        DataTemplate GetTemplate(object item) {
            DataTemplate template = selectedItems.Contains(item) && SelectedItemTemplate != null ? SelectedItemTemplate : ItemTemplate;
            return template is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : template;
        }
        /// <summary>
        /// Rebuilds the row list from the source, reusing the view of an old row with the same item
        /// and template, and making the others. A view from the normal template gets the Normal
        /// and Selected visual states and shows whether its item is selected.
        /// </summary>
        void UpdateRows() {
            var oldRows = rows;
            var newRows = new List<Row>();
            foreach(INotifyCollectionChanged group in watchedGroups)
                group.CollectionChanged -= OnSourceCollectionChanged;
            watchedGroups.Clear();
            if(ItemsSource != null) {
                foreach(object entry in ItemsSource) {
                    if(IsItemsSourceGrouped && entry is IEnumerable group) {
                        newRows.Add(GetGroupRow(oldRows, group));
                        if(group is INotifyCollectionChanged notify) {
                            notify.CollectionChanged += OnSourceCollectionChanged;
                            watchedGroups.Add(notify);
                        }
                        if(!collapsedGroups.Contains(group)) {
                            foreach(object item in group)
                                newRows.Add(GetItemRow(oldRows, item));
                        }
                    } else
                        newRows.Add(GetItemRow(oldRows, entry));
                }
            }
            foreach(Row row in oldRows)
                RemoveLogicalChild(row.View);
            rows = newRows;
            foreach(Row row in rows) {
                if(!row.IsGroup && (row.Template != SelectedItemTemplate || SelectedItemTemplate == null))
                    VisualStateManager.GoToState(row.View, selectedItems.Contains(row.Item) ? VisualStatesHelper.SelectedStateName : VisualStatesHelper.NormalStateName);
            }
        }
        Row GetItemRow(List<Row> oldRows, object item) {
            DataTemplate template = GetTemplate(item);
            Row row = oldRows.FirstOrDefault(x => !x.IsGroup && Equals(x.Item, item) && x.Template == template);
            if(row == null)
                return CreateRow(item, template);
            oldRows.Remove(row);
            return row;
        }
        Row GetGroupRow(List<Row> oldRows, object group) {
            Row row = oldRows.FirstOrDefault(x => x.IsGroup && Equals(x.Item, group));
            if(row != null)
                oldRows.Remove(row);
            else {
                row = new Row { Item = group, View = new GroupItemView(), IsGroup = true };
                AddLogicalChild(row.View);
            }
            var info = new GroupItemViewInfo(group, collapsedGroups.Contains(group));
            row.View.BindingContext = info;
            ((GroupItemView)row.View).UpdateBindings(info);
            return row;
        }
        Row CreateRow(object item, DataTemplate template) {
            View view = template != null ? (View)template.CreateContent() : new Label { Text = item?.ToString() };
            view.BindingContext = item;
            if(template != SelectedItemTemplate || SelectedItemTemplate == null)
                VisualStatesHelper.UpdateState(view);
            AddLogicalChild(view);
            return new Row { Item = item, Template = template, View = view };
        }

        IReadOnlyList<IVisualTreeElement> IVisualTreeElement.GetVisualChildren() {
            return rows.Select(x => x.View).ToList<IVisualTreeElement>();
        }
    }
}
