/*
 * Checks that NumericEdit clamps its value to the range, including after the range shrinks, and
 * raises ValueChanged exactly once per resulting change. A handler may also replace a cleared,
 * null value.
 */
using System.Globalization;
using DevExpress.Maui.Editors;

namespace EvvoVan.Tests.Editors;

public class NumericEditTests {
	[Fact]
	public void ValueIsClampedAndEachChangeRaisesValueChangedOnce() {
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		var edit = new NumericEdit { MaxValue = 24, MinValue = 0, DisplayFormat = "n2" };
		var values = new List<decimal?>();
		edit.ValueChanged += (s, e) => values.Add(((NumericEdit)s).Value);
		edit.Value = 30;
		Assert.Equal(24m, edit.Value);
		// DisplayFormat "n2" under the invariant culture renders two decimals.
		Assert.Equal("24.00", edit.DisplayText);
		edit.Value = -5;
		Assert.Equal(0m, edit.Value);
		edit.Value = 12.5m;
		// Lowering the maximum below the current value 12.5 pulls it to 10 and raises ValueChanged
		// for that too.
		edit.MaxValue = 10;
		Assert.Equal(10m, edit.Value);
		Assert.Equal(new decimal?[] { 24, 0, 12.5m, 10 }, values);
	}

	[Fact]
	public void ClearedValueIsNullAndAHandlerCanResetIt() {
		var edit = new NumericEdit { Value = 3 };
		// The handler sets the value again from inside ValueChanged, and the final value is that
		// reset.
		edit.ValueChanged += (s, e) => {
			if(!edit.Value.HasValue)
				edit.Value = 0;
		};
		edit.Value = null;
		Assert.Equal(0m, edit.Value);
	}
}
