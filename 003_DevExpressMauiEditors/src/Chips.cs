using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace DevExpress.Maui.Editors {
	/// <summary>
	/// One chip of a chip group. A tap (IButton.Clicked) goes to the group, which selects the
	/// chip as its kind does and raises ChipTap.
	/// </summary>
	public class Chip : View, IButton {
		public static readonly BindableProperty TextProperty;
		public static readonly BindableProperty IsSelectedProperty;

		static Chip() {
			var registrar = new BPRegistrar<Chip>();
			TextProperty = registrar.Create<string>(nameof(Text));
			IsSelectedProperty = registrar.Create(nameof(IsSelected), false, (x, _, _) => (x.Parent as SelectableChipGroup)?.OnChipIsSelectedChanged(x), mode: BindingMode.TwoWay);
		}

		public string Text {
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}
		public bool IsSelected {
			get { return (bool)GetValue(IsSelectedProperty); }
			set { SetValue(IsSelectedProperty, value); }
		}

		Thickness IPadding.Padding { get { return Thickness.Zero; } }
		Color IButtonStroke.StrokeColor { get { return null; } }
		double IButtonStroke.StrokeThickness { get { return 0; } }
		int IButtonStroke.CornerRadius { get { return -1; } }
		void IButton.Pressed() {
		}
		void IButton.Released() {
		}
		void IButton.Clicked() {
			if(IsEnabled)
				(Parent as ChipGroup)?.OnChipTap(this);
		}
	}

	public class ChipEventArgs : EventArgs {
		public ChipEventArgs(Chip chip) {
			Chip = chip;
		}
		public Chip Chip { get; }
	}

	/// <summary>
	/// A row of chips, which are its children. The chips are either declared (Chips) or made from
	/// ItemsSource: an item that is a Chip is used as it is, any other item gets a chip with its
	/// DisplayMember text. The Chip* properties are the look shared by all chips.
	/// </summary>
	[ContentProperty(nameof(Chips))]
	public class ChipGroup : Layout, IStackLayout {
		public static readonly BindableProperty ItemsSourceProperty;
		public static readonly BindableProperty DisplayMemberProperty;
		public static readonly BindableProperty ChipFontSizeProperty;
		public static readonly BindableProperty ChipFontAttributesProperty;
		public static readonly BindableProperty ChipTextColorProperty;
		public static readonly BindableProperty ChipBorderThicknessProperty;
		public static readonly BindableProperty ChipCheckIconColorProperty;

		static ChipGroup() {
			var registrar = new BPRegistrar<ChipGroup>();
			ItemsSourceProperty = registrar.Create<IEnumerable>(nameof(ItemsSource), null, (x, ov, nv) => x.OnItemsSourceChanged(ov, nv));
			DisplayMemberProperty = registrar.Create<string>(nameof(DisplayMember), null, (x, _, _) => x.RebuildChips());
			ChipFontSizeProperty = registrar.Create(nameof(ChipFontSize), 14d);
			ChipFontAttributesProperty = registrar.Create(nameof(ChipFontAttributes), FontAttributes.None);
			ChipTextColorProperty = registrar.Create<Color>(nameof(ChipTextColor));
			ChipBorderThicknessProperty = registrar.Create(nameof(ChipBorderThickness), 1d);
			ChipCheckIconColorProperty = registrar.Create<Color>(nameof(ChipCheckIconColor));
		}

		readonly ObservableCollection<Chip> chips = new ObservableCollection<Chip>();
		// The item behind each chip, in chip order: the ItemsSource item, or the chip itself.
		readonly List<object> chipItems = new List<object>();

		public ChipGroup() {
			chips.CollectionChanged += OnChipsChanged;
		}

		public IList<Chip> Chips { get { return chips; } }
		public IEnumerable ItemsSource {
			get { return (IEnumerable)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}
		public string DisplayMember {
			get { return (string)GetValue(DisplayMemberProperty); }
			set { SetValue(DisplayMemberProperty, value); }
		}
		public double ChipFontSize {
			get { return (double)GetValue(ChipFontSizeProperty); }
			set { SetValue(ChipFontSizeProperty, value); }
		}
		public FontAttributes ChipFontAttributes {
			get { return (FontAttributes)GetValue(ChipFontAttributesProperty); }
			set { SetValue(ChipFontAttributesProperty, value); }
		}
		public Color ChipTextColor {
			get { return (Color)GetValue(ChipTextColorProperty); }
			set { SetValue(ChipTextColorProperty, value); }
		}
		public double ChipBorderThickness {
			get { return (double)GetValue(ChipBorderThicknessProperty); }
			set { SetValue(ChipBorderThicknessProperty, value); }
		}
		public Color ChipCheckIconColor {
			get { return (Color)GetValue(ChipCheckIconColorProperty); }
			set { SetValue(ChipCheckIconColorProperty, value); }
		}
		double IStackLayout.Spacing { get { return 8; } }

		public event EventHandler<ChipEventArgs> ChipTap;

		internal IList<object> ChipItems { get { return chipItems; } }

		/// <summary>
		/// A tap on a chip. Selectable groups select first, so ChipTap handlers read the new
		/// selection.
		/// </summary>
		internal virtual void OnChipTap(Chip chip) {
			ChipTap?.Invoke(this, new ChipEventArgs(chip));
		}
		/// <summary>
		/// Called after the chips were replaced or changed.
		/// </summary>
		protected virtual void OnChipsChanged() {
		}
		protected override ILayoutManager CreateLayoutManager() {
			return new HorizontalStackLayoutManager(this);
		}

		void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue) {
			if(oldValue is INotifyCollectionChanged oldCollection)
				oldCollection.CollectionChanged -= OnItemsSourceCollectionChanged;
			if(newValue is INotifyCollectionChanged newCollection)
				newCollection.CollectionChanged += OnItemsSourceCollectionChanged;
			RebuildChips();
		}
		void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			RebuildChips();
		}
		void RebuildChips() {
			if(ItemsSource == null)
				return;
			chips.CollectionChanged -= OnChipsChanged;
			chips.Clear();
			foreach(object item in ItemsSource)
				chips.Add(item as Chip ?? new Chip { Text = ItemsEditBase.GetDisplayText(item, DisplayMember), BindingContext = item });
			chips.CollectionChanged += OnChipsChanged;
			SyncChildren(ItemsSource.Cast<object>());
		}
		void OnChipsChanged(object sender, NotifyCollectionChangedEventArgs e) {
			SyncChildren(chips);
		}
		void SyncChildren(IEnumerable<object> items) {
			chipItems.Clear();
			chipItems.AddRange(items);
			Children.Clear();
			foreach(Chip chip in chips)
				Children.Add(chip);
			OnChipsChanged();
		}
	}

	/// <summary>
	/// A chip group whose chips can be selected. SelectedChip, SelectedIndex and SelectedItem
	/// (the item behind the chip) name the first selected chip; setting SelectedIndex or
	/// SelectedItem selects that one chip alone. Each change of the chips' selection, tapped or
	/// set, raises SelectionChanged once.
	/// </summary>
	public abstract class SelectableChipGroup : ChipGroup {
		public static readonly BindableProperty SelectedIndexProperty;
		public static readonly BindableProperty SelectedItemProperty;
		public static readonly BindableProperty ChipSelectedBackgroundColorProperty;
		public static readonly BindableProperty ChipSelectedBorderColorProperty;
		public static readonly BindableProperty ChipSelectedTextColorProperty;

		static SelectableChipGroup() {
			var registrar = new BPRegistrar<SelectableChipGroup>();
			SelectedIndexProperty = registrar.Create(nameof(SelectedIndex), -1, (x, _, nv) => x.Select(nv >= 0 && nv < x.Chips.Count ? x.Chips[nv] : null), mode: BindingMode.TwoWay);
			SelectedItemProperty = registrar.Create<object>(nameof(SelectedItem), null, (x, _, nv) => x.SelectItem(nv), mode: BindingMode.TwoWay);
			ChipSelectedBackgroundColorProperty = registrar.Create<Color>(nameof(ChipSelectedBackgroundColor));
			ChipSelectedBorderColorProperty = registrar.Create<Color>(nameof(ChipSelectedBorderColor));
			ChipSelectedTextColorProperty = registrar.Create<Color>(nameof(ChipSelectedTextColor));
		}

		readonly Locker selectionLocker = new Locker();

		public int SelectedIndex {
			get { return (int)GetValue(SelectedIndexProperty); }
			set { SetValue(SelectedIndexProperty, value); }
		}
		public object SelectedItem {
			get { return GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}
		public Chip SelectedChip { get { return Chips.FirstOrDefault(x => x.IsSelected); } }
		public Color ChipSelectedBackgroundColor {
			get { return (Color)GetValue(ChipSelectedBackgroundColorProperty); }
			set { SetValue(ChipSelectedBackgroundColorProperty, value); }
		}
		public Color ChipSelectedBorderColor {
			get { return (Color)GetValue(ChipSelectedBorderColorProperty); }
			set { SetValue(ChipSelectedBorderColorProperty, value); }
		}
		public Color ChipSelectedTextColor {
			get { return (Color)GetValue(ChipSelectedTextColorProperty); }
			set { SetValue(ChipSelectedTextColorProperty, value); }
		}

		public event EventHandler SelectionChanged;

		/// <summary>
		/// True where several chips may be selected at once; otherwise selecting a chip clears
		/// the others.
		/// </summary>
		internal abstract bool AllowMultipleSelection { get; }

		/// <summary>
		/// A tap selects the chip, or with multiple selection toggles it, before ChipTap.
		/// </summary>
		internal override void OnChipTap(Chip chip) {
			chip.IsSelected = !AllowMultipleSelection || !chip.IsSelected;
			base.OnChipTap(chip);
		}
		internal void OnChipIsSelectedChanged(Chip chip) {
			if(selectionLocker)
				return;
			selectionLocker.DoLockedAction(() => {
				if(chip.IsSelected && !AllowMultipleSelection) {
					foreach(Chip other in Chips)
						other.IsSelected = other == chip;
				}
				UpdateSelection();
			});
			SelectionChanged?.Invoke(this, EventArgs.Empty);
		}
		/// <summary>
		/// New chips keep the selection they carry (a single-selection group keeps the first);
		/// when none is selected, a SelectedItem set before the chips came is applied.
		/// </summary>
		protected override void OnChipsChanged() {
			base.OnChipsChanged();
			selectionLocker.DoLockedAction(() => {
				Chip selected = SelectedChip ?? Chips.ElementAtOrDefault(ChipItems.IndexOf(SelectedItem));
				if(selected != null && !(AllowMultipleSelection && selected.IsSelected)) {
					foreach(Chip chip in Chips)
						chip.IsSelected = chip == selected;
				}
				UpdateSelection();
			});
		}

		/// <summary>
		/// An item set before there are chips waits for them (see OnChipsChanged).
		/// </summary>
		void SelectItem(object item) {
			if(!selectionLocker && Chips.Count > 0)
				Select(Chips.ElementAtOrDefault(ChipItems.IndexOf(item)));
		}
		void Select(Chip chip) {
			if(selectionLocker)
				return;
			selectionLocker.DoLockedAction(() => {
				foreach(Chip other in Chips)
					other.IsSelected = other == chip;
				UpdateSelection();
			});
			SelectionChanged?.Invoke(this, EventArgs.Empty);
		}
		void UpdateSelection() {
			int index = Chips.IndexOf(SelectedChip);
			SelectedIndex = index;
			SelectedItem = index < 0 ? null : ChipItems[index];
		}
	}

	/// <summary>
	/// One chip at a time.
	/// </summary>
	public class ChoiceChipGroup : SelectableChipGroup {
		internal override bool AllowMultipleSelection { get { return false; } }
	}

	/// <summary>
	/// Any number of chips; a tap toggles one.
	/// </summary>
	public class FilterChipGroup : SelectableChipGroup {
		internal override bool AllowMultipleSelection { get { return true; } }
	}
}
