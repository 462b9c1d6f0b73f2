/*
 * Checks that ComboBoxEdit filters on the DisplayMember text and that SelectedItem, SelectedIndex
 * and DisplayText stay consistent. This holds even when the selection is set before ItemsSource or
 * is given an index out of range.
 */
using DevExpress.Maui.Core;
using DevExpress.Maui.Editors;

namespace EvvoVan.Tests.Editors;

public class ComboBoxEditTests {
	record Item(string Name);

	static readonly Item[] Items = { new("Madrid"), new("Barcelona"), new("Bilbao"), new("Almería") };

	[Fact]
	public void FilterMatchesTheDisplayTextByItsCondition() {
		var combo = new ComboBoxEdit { ItemsSource = Items, DisplayMember = "Name", IsFilterEnabled = true, IsDropDownOpen = true };
		combo.FilterText = "b";
		// With the default condition, "b" matches only the names starting with it, regardless of
		// case.
		Assert.Equal(new[] { "Barcelona", "Bilbao" }, combo.FilteredItems.Select(x => ((Item)x).Name));
		combo.FilterCondition = DataFilterCondition.Contains;
		combo.FilterText = "R";
		// Contains keeps Madrid, Barcelona and Almería, the three names with an r in any case, and
		// drops Bilbao.
		Assert.Equal(new[] { "Madrid", "Barcelona", "Almería" }, combo.FilteredItems.Select(x => ((Item)x).Name));
		combo.IsDropDownOpen = false;
		// Closing the drop-down clears the filter text and restores all four items.
		Assert.Null(combo.FilterText);
		Assert.Equal(4, combo.FilteredItems.Count);
	}

	[Fact]
	public void SelectedItemAndIndexFollowEachOther() {
		var combo = new ComboBoxEdit { DisplayMember = "Name" };
		int changes = 0;
		combo.SelectionChanged += (s, e) => changes++;
		combo.SelectedItem = Items[2];
		combo.ItemsSource = Items;
		// A SelectedItem set before ItemsSource is kept, and its index is resolved once the source
		// arrives.
		Assert.Equal((2, "Bilbao"), (combo.SelectedIndex, combo.DisplayText));
		combo.SelectedIndex = 0;
		Assert.Same(Items[0], combo.SelectedItem);
		combo.SelectedIndex = 9;
		Assert.Null(combo.SelectedItem);
		// An index outside the source clears the selection rather than throwing.
		Assert.Equal(-1, combo.SelectedIndex);
		Assert.Equal(3, changes);
	}
}
