/*
 * Checks that DXSlider keeps its value within the range as the bounds move, and that DXRangeSlider
 * keeps its start no greater than its end by moving the other thumb.
 */
using DevExpress.Maui.Editors;

namespace EvvoVan.Tests.Editors;

public class SliderTests {
	public SliderTests() {
		// xUnit builds a new instance for each test, so every test starts with an application for
		// the theme.
		Application.Current ??= new Application();
	}

	[Fact]
	public void SliderValueStaysInsideTheRange() {
		var slider = new DXSlider();
		int changes = 0;
		slider.ValueChanged += (s, e) => changes++;
		slider.Value = 150;
		// The default range tops out at 100.
		Assert.Equal(100, slider.Value);
		slider.MaxValue = 40;
		Assert.Equal(40, slider.Value);
		slider.MinValue = 60;
		// Raising the minimum above the current value pulls the value up to the new minimum.
		Assert.Equal(60, slider.Value);
		Assert.True(changes >= 3);
	}

	[Fact]
	public void RangeSliderThumbsNeverCross() {
		var slider = new DXRangeSlider { StartValue = 20, EndValue = 60 };
		slider.StartValue = 80;
		// Moving the start past the end drags the end along.
		Assert.Equal((80d, 80d), (slider.StartValue, slider.EndValue));
		slider.EndValue = 10;
		Assert.Equal((10d, 10d), (slider.StartValue, slider.EndValue));
		slider.EndValue = 120;
		slider.MinValue = 30;
		// 120 is clamped to the default maximum of 100, then the new minimum of 30 pulls the start
		// up.
		Assert.Equal((30d, 100d), (slider.StartValue, slider.EndValue));
	}
}
