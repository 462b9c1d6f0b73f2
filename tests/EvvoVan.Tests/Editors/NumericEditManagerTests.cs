/*
 * Checks NumericEditManager directly. Typed text is parsed, clamped to the range and written back.
 * Text that does not parse is rejected, and with looping a value past one bound wraps to the
 * other.
 */
using System.Globalization;
using DevExpress.Maui.Editors.Internal;

namespace EvvoVan.Tests.Editors;

public class NumericEditManagerTests {
	static NumericEditManager Create(decimal min, decimal max) {
		// The invariant culture fixes the decimal separator and formatting that the text asserts
		// depend on.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		var manager = new NumericEditManager { AllowValidate = true };
		manager.MaxValue = max;
		manager.MinValue = min;
		return manager;
	}

	[Fact]
	public void TypedTextIsClampedToTheRangeAndRewritten() {
		var manager = Create(0, 10);
		manager.Text = "25";
		Assert.Equal(10m, manager.Value);
		Assert.Equal("10", manager.Text);
		manager.Text = "abc";
		// Text that does not parse is dropped and the last valid text stays.
		Assert.Equal("10", manager.Text);
	}

	[Fact]
	public void LoopingJumpsToTheOppositeBound() {
		var manager = Create(0, 10);
		manager.AllowLooping = true;
		// 11 is past the maximum of 10, so looping gives the minimum, 0.
		manager.Value = 11;
		Assert.Equal(0m, manager.Value);
		// Stepping down from the minimum wraps to the maximum.
		manager.DecreaseValue(1, 0);
		Assert.Equal(10m, manager.Value);
	}
}
