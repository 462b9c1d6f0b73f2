/*
 * Covers the text editors. The bottom line shows ErrorText only while HasError is set.
 * MaxCharacterCount cuts the text only in LimitInput mode. A mask formats typed digits, and the
 * end and clear icons act on the editor that raised them.
 */
using DevExpress.Maui.Editors;
using DevExpress.Maui.Editors.Internal;

namespace EvvoVan.Tests.Editors;

public class TextEditorTests {
	[Fact]
	public void BottomLineShowsErrorTextOnlyWhileHasError() {
		var edit = new TextEdit { HelpText = "help", ErrorText = "error" };
		// Without an error, the bottom line shows the help text.
		Assert.Equal("help", edit.BottomText);
		edit.HasError = true;
		Assert.Equal("error", edit.BottomText);
		edit.ErrorText = "other";
		Assert.Equal("other", edit.BottomText);
		edit.HasError = false;
		Assert.Equal("help", edit.BottomText);
	}

	[Fact]
	public void LimitInputCutsTheTextAndOtherModesKeepIt() {
		var edit = new MultilineEdit { MaxCharacterCount = 3 };
		var changes = new List<string>();
		edit.TextChanged += (s, e) => changes.Add(e.NewTextValue);
		edit.Text = "abcdef";
		// The default overflow mode keeps text past the limit.
		Assert.Equal("abcdef", edit.Text);
		edit.MaxCharacterCountOverflowMode = OverflowMode.LimitInput;
		// Switching to LimitInput cuts the text already there, and each cut raises TextChanged.
		Assert.Equal("abc", edit.Text);
		edit.Text = "wxyz";
		Assert.Equal("wxy", edit.Text);
		Assert.Equal(new[] { "abcdef", "abc", "wxy" }, changes);
	}

	[Fact]
	public void MaskFormatsTypedCharacters() {
		var edit = new TextEdit { Mask = "(+00) 000-00-00-00" };
		edit.Text = "34600a11223399";
		// Zeros in the mask take digits and other characters are literals. The letter is skipped,
		// and the two digits beyond the eleventh are dropped.
		Assert.Equal("(+34) 600-11-22-33", edit.Text);
		edit.Text = "346";
		// Literals after the last typed digit are not added.
		Assert.Equal("(+34) 6", edit.Text);
	}

	[Fact]
	public void IconsActOnTheEditorThatRaisedThem() {
		var edit = new PasswordEdit { Text = "secret" };
		object sender = null;
		int commandRuns = 0, textChanges = 0, clears = 0;
		edit.EndIconClicked += (s, e) => sender = s;
		edit.EndIconCommand = new Command(() => commandRuns++);
		edit.TextChanged += (s, e) => textChanges++;
		edit.ClearIconClicked += (s, e) => clears++;
		IEditController controller = edit;

		// The end icon raises EndIconClicked with the editor as sender and runs EndIconCommand.
		controller.SendEndIconClicked();
		Assert.Same(edit, sender);
		Assert.Equal(1, commandRuns);
		edit.IsEndIconVisible = false;
		controller.SendEndIconClicked();
		// A hidden end icon ignores the click.
		Assert.Equal(1, commandRuns);

		controller.SendClearIconClicked();
		Assert.Equal(string.Empty, edit.Text);
		// Clearing raises TextChanged and ClearIconClicked once each.
		Assert.Equal((1, 1), (textChanges, clears));
		edit.Text = "x";
		edit.ClearIconVisibility = DevExpress.Maui.Core.IconVisibility.Never;
		// With the clear icon never visible, a clear request leaves the text unchanged.
		controller.SendClearIconClicked();
		Assert.Equal("x", edit.Text);
	}
}
