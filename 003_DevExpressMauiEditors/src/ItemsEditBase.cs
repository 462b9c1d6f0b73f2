using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.Editors {
	/// <summary>
	/// An editor that picks from ItemsSource. An item is shown by the value of its DisplayMember
	/// property, or by its own text when DisplayMember is empty.
	/// </summary>
	public abstract class ItemsEditBase : EditBase {
		public static readonly BindableProperty ItemsSourceProperty;
		public static readonly BindableProperty DisplayMemberProperty;
		public static readonly BindableProperty ValueMemberProperty;
		public static readonly BindableProperty IsDropDownOpenProperty;
		public static readonly BindableProperty DropDownItemFontSizeProperty;

		static ItemsEditBase() {
			var registrar = new BPRegistrar<ItemsEditBase>();
			ItemsSourceProperty = registrar.Create<IEnumerable>(nameof(ItemsSource), null, (x, ov, nv) => x.OnItemsSourceChanged(ov, nv));
			DisplayMemberProperty = registrar.Create<string>(nameof(DisplayMember), null, (x, _, _) => x.OnItemsChanged());
			ValueMemberProperty = registrar.Create<string>(nameof(ValueMember));
			IsDropDownOpenProperty = registrar.Create(nameof(IsDropDownOpen), false, (x, _, nv) => x.OnIsDropDownOpenChanged(nv), mode: BindingMode.TwoWay);
			DropDownItemFontSizeProperty = registrar.Create(nameof(DropDownItemFontSize), 16d);
		}

		public IEnumerable ItemsSource {
			get { return (IEnumerable)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}
		public string DisplayMember {
			get { return (string)GetValue(DisplayMemberProperty); }
			set { SetValue(DisplayMemberProperty, value); }
		}
		/// <summary>
		/// The item property that holds an item's value, kept for bindings that read it.
		/// </summary>
		public string ValueMember {
			get { return (string)GetValue(ValueMemberProperty); }
			set { SetValue(ValueMemberProperty, value); }
		}
		public bool IsDropDownOpen {
			get { return (bool)GetValue(IsDropDownOpenProperty); }
			set { SetValue(IsDropDownOpenProperty, value); }
		}
		public double DropDownItemFontSize {
			get { return (double)GetValue(DropDownItemFontSizeProperty); }
			set { SetValue(DropDownItemFontSizeProperty, value); }
		}

		internal IList<object> Items { get { return ItemsSource?.Cast<object>().ToList() ?? new List<object>(); } }

		/// <summary>
		/// The DisplayMember value of the item as text; an item without that property, or any
		/// item when DisplayMember is empty, gives its own text. Null gives null.
		/// </summary>
		internal string GetDisplayText(object item) {
			return GetDisplayText(item, DisplayMember);
		}
		internal static string GetDisplayText(object item, string displayMember) {
			if(item == null)
				return null;
			if(string.IsNullOrEmpty(displayMember))
				return item.ToString();
			PropertyInfo property = item.GetType().GetProperty(displayMember);
			return property == null ? item.ToString() : property.GetValue(item)?.ToString();
		}

		/// <summary>
		/// Called after the items or the way they are shown changed, including changes inside an
		/// observable ItemsSource.
		/// </summary>
		protected virtual void OnItemsChanged() {
		}
		protected virtual void OnIsDropDownOpenChanged(bool isOpen) {
		}

		void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue) {
			if(oldValue is INotifyCollectionChanged oldCollection)
				oldCollection.CollectionChanged -= OnCollectionChanged;
			if(newValue is INotifyCollectionChanged newCollection)
				newCollection.CollectionChanged += OnCollectionChanged;
			OnItemsChanged();
		}
		void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			OnItemsChanged();
		}
	}

	/// <summary>
	/// An items editor whose drop-down list can be narrowed by FilterText: while IsFilterEnabled
	/// is set, FilteredItems holds the items whose display text matches FilterText by
	/// FilterCondition (Default and StartsWith match the start, Contains any part, both ignoring
	/// case). Closing the drop-down clears the filter.
	/// </summary>
	public abstract class ComboBoxEditBase : ItemsEditBase {
		public static readonly BindableProperty IsFilterEnabledProperty;
		public static readonly BindableProperty FilterConditionProperty;
		public static readonly BindableProperty FilterTextProperty;
		public static readonly BindableProperty PickerShowModeProperty;
		static readonly BindablePropertyKey FilteredItemsPropertyKey;
		public static readonly BindableProperty FilteredItemsProperty;

		static ComboBoxEditBase() {
			var registrar = new BPRegistrar<ComboBoxEditBase>();
			IsFilterEnabledProperty = registrar.Create(nameof(IsFilterEnabled), false, (x, _, _) => x.UpdateFilteredItems());
			FilterConditionProperty = registrar.Create(nameof(FilterCondition), DataFilterCondition.Default, (x, _, _) => x.UpdateFilteredItems());
			FilterTextProperty = registrar.Create<string>(nameof(FilterText), null, (x, _, _) => x.UpdateFilteredItems(), mode: BindingMode.TwoWay);
			PickerShowModeProperty = registrar.Create(nameof(PickerShowMode), DropDownShowMode.DropDown);
			FilteredItemsPropertyKey = registrar.CreateReadOnly<IReadOnlyList<object>>(nameof(FilteredItems));
			FilteredItemsProperty = FilteredItemsPropertyKey.BindableProperty;
		}

		protected ComboBoxEditBase() {
			UpdateFilteredItems();
		}

		public bool IsFilterEnabled {
			get { return (bool)GetValue(IsFilterEnabledProperty); }
			set { SetValue(IsFilterEnabledProperty, value); }
		}
		public DataFilterCondition FilterCondition {
			get { return (DataFilterCondition)GetValue(FilterConditionProperty); }
			set { SetValue(FilterConditionProperty, value); }
		}
		/// <summary>
		/// The text typed into the box to narrow the list.
		/// </summary>
		public string FilterText {
			get { return (string)GetValue(FilterTextProperty); }
			set { SetValue(FilterTextProperty, value); }
		}
		public DropDownShowMode PickerShowMode {
			get { return (DropDownShowMode)GetValue(PickerShowModeProperty); }
			set { SetValue(PickerShowModeProperty, value); }
		}
		/// <summary>
		/// The items the drop-down list shows, in ItemsSource order.
		/// </summary>
		public IReadOnlyList<object> FilteredItems {
			get { return (IReadOnlyList<object>)GetValue(FilteredItemsProperty); }
		}

		protected override void OnItemsChanged() {
			base.OnItemsChanged();
			UpdateFilteredItems();
		}
		protected override void OnIsDropDownOpenChanged(bool isOpen) {
			base.OnIsDropDownOpenChanged(isOpen);
			if(!isOpen)
				FilterText = null;
		}

		void UpdateFilteredItems() {
			IEnumerable<object> items = Items;
			if(IsFilterEnabled && !string.IsNullOrEmpty(FilterText))
				items = items.Where(x => Matches(GetDisplayText(x) ?? string.Empty, FilterText));
			SetValue(FilteredItemsPropertyKey, items.ToList());
		}
		bool Matches(string text, string filter) {
			if(FilterCondition == DataFilterCondition.Contains)
				return text.Contains(filter, StringComparison.CurrentCultureIgnoreCase);
			return text.StartsWith(filter, StringComparison.CurrentCultureIgnoreCase);
		}
	}

	/// <summary>
	/// Picks one item. SelectedItem and SelectedIndex (its place in ItemsSource, -1 for none)
	/// follow each other, and each change of the selected item, picked or set, raises
	/// SelectionChanged once. The box shows the selected item's display text.
	/// </summary>
	public class ComboBoxEdit : ComboBoxEditBase {
		public static readonly BindableProperty SelectedItemProperty;
		public static readonly BindableProperty SelectedIndexProperty;

		static ComboBoxEdit() {
			var registrar = new BPRegistrar<ComboBoxEdit>();
			SelectedItemProperty = registrar.Create<object>(nameof(SelectedItem), null, (x, _, _) => x.OnSelectedItemChanged(), mode: BindingMode.TwoWay);
			SelectedIndexProperty = registrar.Create(nameof(SelectedIndex), -1, (x, _, nv) => x.OnSelectedIndexChanged(nv), mode: BindingMode.TwoWay);
		}

		readonly Locker indexLocker = new Locker();

		public object SelectedItem {
			get { return GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}
		public int SelectedIndex {
			get { return (int)GetValue(SelectedIndexProperty); }
			set { SetValue(SelectedIndexProperty, value); }
		}

		public event EventHandler SelectionChanged;

		internal override bool HasValueToClear { get { return SelectedItem != null; } }
		internal override void ClearEditValue() {
			SelectedItem = null;
		}

		protected override void OnItemsChanged() {
			base.OnItemsChanged();
			// An item set before the list arrived, or a list that changed around the selection,
			// only moves the index.
			UpdateSelectedIndex();
			UpdateDisplayText();
		}

		void OnSelectedItemChanged() {
			UpdateSelectedIndex();
			UpdateDisplayText();
			SelectionChanged?.Invoke(this, EventArgs.Empty);
		}
		/// <summary>
		/// An index outside the list selects nothing and goes back to -1.
		/// </summary>
		void OnSelectedIndexChanged(int index) {
			if(indexLocker)
				return;
			IList<object> items = Items;
			object item = index >= 0 && index < items.Count ? items[index] : null;
			if(!Equals(SelectedItem, item))
				SelectedItem = item;
			else if(item == null)
				UpdateSelectedIndex();
		}
		void UpdateSelectedIndex() {
			indexLocker.DoLockedAction(() => SelectedIndex = Items.IndexOf(SelectedItem));
		}
		void UpdateDisplayText() {
			DisplayText = GetDisplayText(SelectedItem);
		}
	}
}
