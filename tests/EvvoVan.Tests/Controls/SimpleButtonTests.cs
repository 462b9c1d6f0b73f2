/*
 * A click on SimpleButton runs its Command with CommandParameter before raising Clicked, and a
 * disabled button does neither.
 */
using DevExpress.Maui.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace EvvoVan.Tests.Controls;

public class SimpleButtonTests {
	[Fact]
	public void ClickRunsTheCommandWithItsParameterAndRaisesClicked() {
		var log = new List<string>();
		var button = new SimpleButton { Command = new Command<string>(p => log.Add("command " + p)), CommandParameter = "x" };
		button.Clicked += (s, e) => log.Add("clicked");
		((IButton)button).Clicked();
		Assert.Equal(new[] { "command x", "clicked" }, log);

		button.IsEnabled = false;
		((IButton)button).Clicked();
		Assert.Equal(2, log.Count);
	}
}
