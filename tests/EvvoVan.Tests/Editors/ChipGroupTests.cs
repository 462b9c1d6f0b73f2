/*
 * Checks chip groups. A choice group keeps a single selected chip and selects a tapped chip before
 * raising ChipTap. A chip-valued ItemsSource keeps each chip's own IsSelected. A filter group
 * built from strings allows several selected chips.
 */
using DevExpress.Maui.Editors;

namespace EvvoVan.Tests.Editors;

public class ChipGroupTests {
	[Fact]
	public void ChoiceGroupSelectsOneChipBeforeChipTap() {
		var entry = new Chip { Text = "Entrada" };
		var exit = new Chip { Text = "Salida" };
		var group = new ChoiceChipGroup { Chips = { entry, exit } };
		string tapped = null;
		int changes = 0;
		// The handler reads SelectedChip, so it only sees Salida if selection happens before
		// ChipTap is raised.
		group.ChipTap += (s, e) => tapped = ((ChoiceChipGroup)s).SelectedChip.Text;
		group.SelectionChanged += (s, e) => changes++;

		((IButton)exit).Clicked();
		Assert.Equal("Salida", tapped);
		entry.IsSelected = true;
		Assert.False(exit.IsSelected);
		Assert.Equal((0, entry), (group.SelectedIndex, group.SelectedItem));
		// One change for the tap on Salida and one for selecting Entrada.
		Assert.Equal(2, changes);
		Assert.Equal(new IView[] { entry, exit }, group.Children);
	}

	[Fact]
	public void ChipItemsKeepTheirOwnSelection() {
		var items = new[] { new Chip { Text = "Nombre" }, new Chip { Text = "Fecha", IsSelected = true } };
		var group = new ChoiceChipGroup { ItemsSource = items };
		Assert.Same(items[1], group.SelectedItem);
		// String items get a generated chip each, reached through Chips.
		var filter = new FilterChipGroup { ItemsSource = new[] { "Asc", "Desc" } };
		((IButton)filter.Chips[0]).Clicked();
		((IButton)filter.Chips[1]).Clicked();
		Assert.True(filter.Chips.All(x => x.IsSelected));
		// With several chips selected, SelectedItem is the first selected item.
		Assert.Equal("Asc", filter.SelectedItem);
	}
}
