/*
 * Drives DXCollectionView without a platform handler and reads its realised rows through the
 * visual-tree interface. The tests check four behaviours: rows track an observable source, taps
 * select according to SelectionMode, selected rows use SelectedItemTemplate, and group headers
 * collapse and expand their group when tapped.
 */
using System.Collections.ObjectModel;
using DevExpress.Maui.CollectionView;
using DevExpress.Maui.CollectionView.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace EvvoVan.Tests.CollectionView;

public class DXCollectionViewTests {
	/// <summary>
	/// The visual children are the realised row views, in display order, and group headers count as
	/// rows.
	/// </summary>
	static IReadOnlyList<IVisualTreeElement> Rows(DXCollectionView view) => ((IVisualTreeElement)view).GetVisualChildren();

	[Fact]
	public void RowsFollowTheSourceWithTheItemAsBindingContext() {
		var items = new ObservableCollection<string> { "a", "b" };
		var view = new DXCollectionView { ItemTemplate = new DataTemplate(() => new Label()), ItemsSource = items };
		// After the insert and the removal the source is z, a, and the rows must follow both
		// changes with no rebuild requested.
		items.Insert(0, "z");
		items.Remove("b");
		Assert.Equal(new[] { "z", "a" }, Rows(view).Select(x => ((Label)x).BindingContext));
		Assert.All(Rows(view), x => Assert.Same(view, ((Element)x).Parent));
	}

	[Fact]
	public void TapSelectsByTheSelectionMode() {
		var view = new DXCollectionView { ItemsSource = new[] { "a", "b", "c" } };
		var changes = new List<string>();
		view.SelectionChanged += (s, e) => changes.Add(string.Join(",", e.AddedItems) + "/" + string.Join(",", e.RemovedItems));
		view.ItemTap(0);
		// With the default SelectionMode a tap selects nothing.
		Assert.Null(view.SelectedItem);

		view.SelectionMode = SelectionMode.Single;
		view.ItemTap(0);
		view.ItemTap(1);
		Assert.Equal("b", view.SelectedItem);
		// Each entry is the added items, a slash, then the removed items: the first tap adds a,
		// the second adds b and removes a.
		Assert.Equal(new[] { "a/", "b/a" }, changes);

		view.SelectionMode = SelectionMode.Multiple;
		view.ItemTap(2);
		view.ItemTap(1);
		// In Multiple mode, tapping c and then b leaves c as SelectedItem.
		Assert.Equal("c", view.SelectedItem);
	}

	[Fact]
	public void ASelectedItemUsesTheSelectedItemTemplate() {
		var view = new DXCollectionView {
			ItemsSource = new[] { "a", "b" },
			ItemTemplate = new DataTemplate(() => new Label()),
			SelectedItemTemplate = new DataTemplate(() => new Button())
		};
		view.SelectedItem = "b";
		// Only the selected row is built from SelectedItemTemplate; the other rows keep
		// ItemTemplate.
		Assert.IsType<Label>(Rows(view)[0]);
		Assert.IsType<Button>(Rows(view)[1]);
	}

	[Fact]
	public void AGroupedSourceShowsAHeaderBeforeEachGroupAndATapOnItCollapsesIt() {
		// The header's arrow takes its colour from the theme, which needs an application.
		_ = Application.Current ?? new Application();
		// No ItemTemplate is set, so each item row is a Label that shows the item's text, and each
		// header shows its group key.
		var view = new DXCollectionView { SelectionMode = SelectionMode.Single, IsItemsSourceGrouped = true, ItemsSource = new[] { "ab", "ac", "bd" }.GroupBy(x => x[0]).ToList() };
		// Renders headers as the key in brackets and item rows as their text.
		string Shown() => string.Join(" ", Rows(view).Select(x => x is GroupItemView header ? "[" + header.Content + "]" : ((Label)x).Text));
		Assert.Equal("[a] ab ac [b] bd", Shown());

		// Index 0 is the header of group a; tapping it hides that group's items.
		view.ItemTap(0);
		Assert.Equal("[a] [b] bd", Shown());
		Assert.True(((GroupItemViewInfo)((GroupItemView)Rows(view)[0]).BindingContext).IsCollapsed);
		// A header tap collapses the group but does not select, even in Single mode.
		Assert.Null(view.SelectedItem);

		view.ItemTap(0);
		Assert.Equal("[a] ab ac [b] bd", Shown());
	}
}
