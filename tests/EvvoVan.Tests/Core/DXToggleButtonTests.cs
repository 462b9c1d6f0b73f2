/*
 * Exercises DXToggleButton through simulated taps. A tap flips IsChecked and passes the new state
 * as the command parameter. Buttons that share a GroupName check one at a time within their scope.
 * CheckedChanging can cancel a change, and a command that cannot execute disables the button. A
 * plain DXButton stays unchecked and passes a null parameter.
 */
using DevExpress.Maui.Core;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace EvvoVan.Tests.Core;

public class DXToggleButtonTests {
	/// <summary>
	/// Calls the platform-facing click entry point, the same path a real tap takes.
	/// </summary>
	static void Tap(DXButtonBase button) => ((IButton)button).Clicked();

	[Fact]
	public void TapFlipsIsCheckedAndPassesItToTheCommand() {
		var parameters = new List<object>();
		var button = new DXToggleButton { Command = new Command(p => parameters.Add(p)) };
		int clicks = 0;
		button.Clicked += (s, e) => clicks++;
		Tap(button);
		Tap(button);
		// The parameter is the new IsChecked value: true on the first tap, false on the second.
		Assert.Equal(new object[] { true, false }, parameters);
		Assert.Equal(2, clicks);

		var plain = new DXButton { Command = new Command(p => parameters.Add(p ?? "null")) };
		Tap(plain);
		Assert.False(plain.IsChecked);
		Assert.Equal("null", parameters[^1]);
	}

	[Fact]
	public void ButtonsOfAGroupCheckExclusivelyWithinTheirScope() {
		// A fresh GUID keeps these buttons out of any group left over from another test.
		string group = Guid.NewGuid().ToString();
		var first = new DXToggleButton { GroupName = group };
		var second = new DXToggleButton { GroupName = group };
		var scoped = new DXToggleButton { GroupName = group, IsChecked = true };
		var scope = new Grid { scoped };
		// The grid marks its own group scope, so the button inside it does not take part in the
		// exclusive checking of first and second.
		DXToggleButton.SetIsGroupScope(scope, true);

		Tap(first);
		Tap(second);
		Assert.False(first.IsChecked);
		Assert.True(second.IsChecked);
		Assert.True(scoped.IsChecked);

		// In a group, tapping the checked button does not uncheck it unless AllowUncheckInGroup is
		// set.
		Tap(second);
		Assert.True(second.IsChecked);
		second.AllowUncheckInGroup = true;
		Tap(second);
		Assert.False(second.IsChecked);
	}

	[Fact]
	public void CheckedChangingCanCancelTheChange() {
		var button = new DXToggleButton();
		var changes = new List<bool>();
		// Only a change to true is cancelled, so the tap leaves the button unchecked and
		// CheckedChanged is never raised.
		button.CheckedChanging += (s, e) => e.Cancel = e.NewValue;
		button.CheckedChanged += (s, e) => changes.Add(e.NewValue);
		Tap(button);
		Assert.False(button.IsChecked);
		Assert.Empty(changes);
	}

	[Fact]
	public void CommandThatCannotExecuteDisablesTheButton() {
		bool canExecute = false;
		int runs = 0;
		var command = new Command(() => runs++, () => canExecute);
		var button = new DXToggleButton { Command = command };
		Assert.False(button.IsEnabled);
		Tap(button);
		Assert.False(button.IsChecked);
		canExecute = true;
		// The button re-reads CanExecute only when the command raises CanExecuteChanged.
		command.ChangeCanExecute();
		Tap(button);
		Assert.True(button.IsEnabled);
		Assert.Equal(1, runs);
	}
}
