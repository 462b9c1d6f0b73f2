/*
 * Builds the DevExpress layout containers without a window, runs a layout pass by hand, and checks
 * child bounds, parent links and visual children. Box gives fixed-size children aligned to the
 * start, so the expected rectangles follow directly from their requested sizes. Layout always
 * measures before arranging, and the tests that assert sizes or bounds rely on that order. The
 * keyboard-area test checks that its content appears only between ShowAsync and CloseAsync.
 */
using DevExpress.Maui.Core;
using DevExpress.Maui.Editors.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace EvvoVan.Tests.Core;

public class LayoutTests {
	/// <summary>
	/// Start alignment keeps each child at its requested size instead of stretching it to fill the
	/// space given.
	/// </summary>
	static DXBorder Box(double width, double height) => new DXBorder { WidthRequest = width, HeightRequest = height, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start };

	/// <summary>
	/// Measure must come before Arrange, which places the view at the origin with the full size.
	/// </summary>
	static void Layout(IView view, double width, double height) {
		view.Measure(width, height);
		view.Arrange(new Rect(0, 0, width, height));
	}

	[Fact]
	public void StackLayoutStacksChildrenInsideItsPadding() {
		var first = Box(30, 10);
		var second = Box(50, 20);
		var stack = new DXStackLayout { Padding = new Thickness(5) };
		stack.Children.Add(first);
		stack.Children.Add(second);
		// Width 60 is the widest child (50) plus 5 of padding on each side. Height 40 is 10 + 20
		// plus 5 on each side.
		Assert.Equal(new Size(60, 40), ((IView)stack).Measure(200, 200));
		Layout(stack, 200, 200);
		Assert.Equal(new Rect(5, 5, 30, 10), first.Bounds);
		// The second child starts at 15: the top padding of 5 plus the first child's height of 10.
		Assert.Equal(new Rect(5, 15, 50, 20), second.Bounds);
		Assert.Same(stack, first.Parent);
	}

	[Fact]
	public void DockLayoutDocksInOrderAndFillsTheRest() {
		var fill = new DXBorder();
		var right = Box(20, 10);
		var top = Box(10, 15);
		var dock = new DXDockLayout();
		dock.Children.Add(fill);
		dock.Children.Add(right);
		dock.Children.Add(top);
		DXDockLayout.SetDock(right, Dock.Right);
		DXDockLayout.SetDock(top, Dock.Top);
		// Docking follows child order. The right box takes 20 of the 100 width, so x is 80. The
		// top box then takes 15 of the height within the remaining 80 width. The fill child gets
		// what is left: 80 wide and 50 − 15 = 35 high, starting at y 15.
		Layout(dock, 100, 50);
		Assert.Equal(new Rect(80, 0, 20, 10), right.Bounds);
		Assert.Equal(new Rect(0, 0, 10, 15), top.Bounds);
		Assert.Equal(new Rect(0, 15, 80, 35), fill.Bounds);
	}

	[Fact]
	public void AFormItemPartPutInAfterConstructionLaysTheItemOutAgain() {
		var layout = new FormItemLayout();
		int invalidated = 0;
		layout.MeasureInvalidated += (s, e) => invalidated++;
		layout.Content = new Label { Text = "text" };
		// Setting the content once must raise MeasureInvalidated exactly once.
		Assert.Equal(1, invalidated);
	}

	[Fact]
	public void BorderContentIsAVisualAndLogicalChild() {
		var border = new DXBorder { Content = "text", BindingContext = "context" };
		var label = Assert.IsType<Label>(Assert.Single(((IVisualTreeElement)border).GetVisualChildren()));
		Assert.Equal("text", label.Text);
		Assert.Equal("context", label.BindingContext);
		// Clearing the content removes it from the visual children and also detaches it from the
		// border.
		border.Content = null;
		Assert.Empty(((IVisualTreeElement)border).GetVisualChildren());
		Assert.Null(label.Parent);
	}

	[Fact]
	public async Task KeyboardAreaShowsItsContentUntilClosed() {
		var form = new DXBorder();
		var view = new SafeKeyboardAreaView { Content = new DXBorder(), KeyboardAreaContent = form };
		Assert.Single(((IVisualTreeElement)view).GetVisualChildren());
		await view.ShowAsync();
		Assert.Contains(form, ((IVisualTreeElement)view).GetVisualChildren());
		// The task taken while the area is open must stay pending until CloseAsync completes it.
		Task closed = view.WaitForCloseAsync();
		Assert.False(closed.IsCompleted);
		await view.CloseAsync();
		Assert.True(closed.IsCompleted);
		Assert.DoesNotContain(form, ((IVisualTreeElement)view).GetVisualChildren());
	}
}
