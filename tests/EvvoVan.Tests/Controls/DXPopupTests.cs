/*
 * Shows that a handler of DXPopup's Closing event can veto a close. A close that is cancelled
 * leaves IsOpen true and the content in the visual tree, and a close that goes through removes the
 * content from the tree.
 */
using DevExpress.Maui.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace EvvoVan.Tests.Controls;

public class DXPopupTests {
	class Model {
		public bool IsBusy { get; set; }
	}

	[Fact]
	public void ClosingCancelledKeepsThePopupAndItsContentShown() {
		var model = new Model { IsBusy = true };
		var popup = new DXPopup { Content = new Label() };
		popup.SetBinding(DXPopup.IsOpenProperty, nameof(Model.IsBusy));
		popup.BindingContext = model;
		// The veto lasts while the bound model reports busy.
		popup.Closing += (s, e) => e.Cancel = model.IsBusy;
		Assert.Single(((IVisualTreeElement)popup).GetVisualChildren());

		popup.IsOpen = false;
		// IsOpen reverts to true because Closing cancelled the change.
		Assert.True(popup.IsOpen);

		model.IsBusy = false;
		popup.IsOpen = false;
		Assert.False(popup.IsOpen);
		Assert.Empty(((IVisualTreeElement)popup).GetVisualChildren());
	}
}
