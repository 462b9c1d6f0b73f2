/*
 * Checks the colour maths of Theme. A seed colour yields the tonal palettes, and HCT converts
 * colours to hue, chroma and tone and back. A chroma that cannot be reached is clipped at the sRGB
 * gamut edge, and scheme roles map to different palette tones in light and dark themes.
 */
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace EvvoVan.Tests.Core;

public class ThemeTests {
	// The Material 3 baseline palettes of the purple seed #6750A4.
	[Theory]
	[InlineData("Primary", 10, "#21005D")]
	[InlineData("Primary", 40, "#6750A4")]
	[InlineData("Primary", 90, "#EADDFF")]
	[InlineData("Secondary", 40, "#625B70")]
	[InlineData("Tertiary", 40, "#7E5260")]
	[InlineData("Neutral", 10, "#1C1B1F")]
	[InlineData("Error", 40, "#BA1A1A")]
	public void SeedColorGivesTheBaselineTonalPalettes(string palette, int tone, string expected) {
		var theme = new Theme(ThemeSeedColor.Purple);
		TonalPalette tones = palette switch {
			"Primary" => theme.Primary,
			"Secondary" => theme.Secondary,
			"Tertiary" => theme.Tertiary,
			"Neutral" => theme.Neutral,
			_ => theme.Error
		};
		// The palette indexer takes a tone from 0 to 100.
		Assert.Equal(expected, tones[tone].ToArgbHex());
	}

	[Fact]
	public void HctReadsAndRebuildsSrgbColors() {
		var red = new HCTColorModel(Colors.Red);
		Assert.Equal(27.41, red.Hue, 1);
		Assert.Equal(113.36, red.Chroma, 1);
		Assert.Equal(53.23, red.Tone, 1);
		// Rebuilding from the measured hue, chroma and tone must return exactly the original red.
		Assert.Equal("#FF0000", Color.FromInt(HCTColorModel.From(red.Hue, red.Chroma, red.Tone).ToInt()).ToArgbHex());
	}

	[Fact]
	public void UnreachableChromaKeepsHueAndToneAtTheGamutEdge() {
		// Chroma 200 cannot exist at this hue and tone. The result keeps the tone, stays within
		// two degrees of the hue and takes a smaller chroma.
		var hct = HCTColorModel.From(150, 200, 60);
		Assert.Equal(60, hct.Tone, 0);
		Assert.InRange(hct.Hue, 148, 152);
		Assert.InRange(hct.Chroma, 40, 200);
		// Zero chroma gives a neutral grey for the requested tone.
		Assert.Equal("#777777", Color.FromInt(HCTColorModel.From(150, 0, 50).ToInt()).ToArgbHex());
	}

	[Fact]
	public void SchemeRolesSwapTonesBetweenLightAndDark() {
		var theme = new Theme(ThemeSeedColor.Purple);
		// Each new Application becomes the current one, and Scheme follows its UserAppTheme: tones
		// 40, 100 and 98 in light, 80, 20 and 6 in dark.
		new Application { UserAppTheme = AppTheme.Light };
		Assert.Equal(theme.Primary[40], theme.Scheme.Primary);
		Assert.Equal(theme.Primary[100], theme.Scheme[ThemeColor.OnPrimary]);
		Assert.Equal(theme.Neutral[98], theme.Scheme.Surface);
		new Application { UserAppTheme = AppTheme.Dark };
		Assert.Equal(theme.Primary[80], theme.Scheme.Primary);
		Assert.Equal(theme.Primary[20], theme.Scheme[ThemeColor.OnPrimary]);
		Assert.Equal(theme.Neutral[6], theme.Scheme.Surface);
	}
}
