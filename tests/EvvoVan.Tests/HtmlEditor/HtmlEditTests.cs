/*
 * Runs HtmlEdit against ScriptHost, which records each script call the editor sends to its web
 * view and can raise the page's callbacks. Every test builds an EditorOnPage first. The tests
 * cover loading and reading documents, the format values that commands and forms send, and how
 * selection and text callbacks update the editor's properties without sending anything back. One
 * test also checks that the page's HTML defines every function the editor calls and names every
 * callback it expects.
 */
using System.Text.Json;
using DevExpress.Maui.Controls;
using DevExpress.Maui.HtmlEditor;
using DevExpress.Maui.HtmlEditor.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using Stubs.HtmlEditorScriptHost;

namespace EvvoVan.Tests.HtmlEditor;

/// <summary>
/// An HtmlEdit whose web view runs in the script-host stand-in: measuring builds the web view, the
/// page loads and Runtime.init has run. The settings forms take their colours from the theme,
/// which needs an Application.
/// </summary>
sealed class EditorOnPage {
	/// <summary>
	/// Construction order matters: a dispatcher and an application must exist before Measure
	/// creates the web view and loads the page, and the script host can only wrap that web view
	/// afterwards.
	/// </summary>
	public EditorOnPage() {
		// An existing dispatcher for the thread is left in place.
		if(Dispatcher.GetForCurrentThread() == null)
			DispatcherProvider.SetCurrent(new ImmediateDispatcher());
		Application.Current ??= new Application();
		((IView)Edit).Measure(400, 600);
		Host = new ScriptHost(Edit.HtmlEditWebView);
	}
	public HtmlEdit Edit { get; } = new HtmlEdit();
	public ScriptHost Host { get; }
	/// <summary>
	/// Finds the most recent recorded call to a function; it throws if there is none.
	/// </summary>
	public ScriptCall Last(string function) => Host.Calls.Last(x => x.Function == function);
	/// <summary>
	/// The first argument of the latest setFormat call, the format object the editor last sent.
	/// </summary>
	public JsonElement LastFormat => Last("setFormat").Args[0];
	public void Select(object range, object format, string text = "", object history = null) {
		// Raises the page's selection callback with its arguments in this order: range, format,
		// undo and redo history, then selected text. The default history allows neither undo nor
		// redo.
		Host.Callback("OnSelectionChanged", range, format, history ?? new { canUndo = false, canRedo = false }, text);
	}

	/// <summary>
	/// Runs dispatched work at once, so script calls and callbacks complete before the asserts.
	/// </summary>
	sealed class ImmediateDispatcher : IDispatcher, IDispatcherProvider {
		public bool IsDispatchRequired => false;
		public bool Dispatch(Action action) { action(); return true; }
		public bool DispatchDelayed(TimeSpan delay, Action action) { action(); return true; }
		public IDispatcherTimer CreateTimer() => throw new NotSupportedException();
		public IDispatcher GetForCurrentThread() => this;
	}
}

public class HtmlEditPageTests {
	[Fact]
	public async Task ADocumentLoadsIntoThePageAndReadsBack() {
		var page = new EditorOnPage();
		int loaded = 0;
		page.Edit.HtmlContentLoaded += (s, e) => loaded++;
		var source = new StringHtmlSource { Html = "<p>Hola, ñandú</p>" };
		page.Edit.HtmlSource = source;

		// The first call the editor makes is Runtime.init.
		var init = page.Host.Calls[0];
		Assert.Equal(("Runtime", "init"), (init.Path, init.Function));
		// The init arguments are pinned in their serialized form, so any change to them shows up
		// here.
		Assert.Equal("[\"html-container\",false,false,\"13px\"]", JsonSerializer.Serialize(init.Args));
		// The HTML read back from the page matches the source, accented characters included.
		Assert.Equal("<p>Hola, ñandú</p>", await page.Edit.GetHtmlAsync());
		Assert.True(page.Edit.IsHtmlContentLoaded);

		// Changing Html on the bound source reloads the document, which raises HtmlContentLoaded a
		// second time.
		source.Html = "<p>Adiós</p>";
		Assert.Equal("<p>Adiós</p>", await page.Edit.GetHtmlAsync());
		Assert.Equal(2, loaded);
	}

	[Fact]
	public void ThePageDefinesEveryFunctionTheEditorCallsAndEveryCallback() {
		// Reads the generated page markup and does not load it.
		string page = ((HtmlWebViewSource)new HtmlEditWebView().Source).Html;
		Assert.Contains("id=\"html-container\"", page);
		Assert.Contains(WebViewClientRuntime.CallbackUrl, page);
		// Every name the editor calls must appear as a function definition in the page; renaming
		// either side fails here.
		foreach(string fn in new[] { "init", "takeMessages", "invoke", "getHtml", "setHtml", "getFormat", "setFormat", "undo", "redo", "setSelection", "setHyperlink", "clearHyperlink",
			"insertImage", "insertImageByUrl", "focus", "unfocus", "setReadOnly", "setFontFamily", "insertTable", "executeTableOperation", "setDefaultFontSize", "getImageInfo" })
			Assert.Contains(fn + ": function", page);
		foreach(string callback in new[] { "OnLoaded", "OnSelectionChanged", "OnTextChanged", "OnGotFocus", "OnLostFocus" })
			Assert.Contains("\"" + callback + "\"", page);
	}
}

public class HtmlEditCommandTests {
	static readonly object Word = new { index = 0, length = 4 };

	[Fact]
	public void FontSizeStepsFromTheSelectionOrFromTheDefaultSize() {
		var page = new EditorOnPage();
		// With no size in the selection, the step starts from the default font size.
		page.Edit.Commands.IncreaseFontSize.Execute(null);
		Assert.Equal("15px", page.LastFormat.GetProperty("size").GetString());

		page.Select(Word, new { size = "20pt" });
		page.Edit.Commands.DecreaseFontSize.Execute(null);
		// A numeric size steps by two in its own unit, so 20pt becomes 18pt.
		Assert.Equal("18pt", page.LastFormat.GetProperty("size").GetString());

		page.Select(Word, new { size = "x-small" });
		page.Edit.Commands.IncreaseFontSize.Execute(null);
		Assert.Equal("smaller", page.LastFormat.GetProperty("size").GetString());
	}

	[Fact]
	public void LineHeightIsSentAsACssValueFromTheToolbarsMultipliersOrAnyUnit() {
		var page = new EditorOnPage();
		page.Edit.ShowToolbar = true;
		// The line-spacing page shows toggle buttons labelled with multipliers; clicking one sends
		// it as a unitless value.
		page.Edit.Commands.ShowLineSpacingSettings.Execute(null);
		((IButton)page.Edit.DefaultToolbar.SelectedPage.Items.OfType<ToolbarToggleButton>().Single(x => (string)x.Content == "1.15")).Clicked();
		Assert.Equal("1.15", page.LastFormat.GetProperty("lineheight").GetString());

		// Explicit heights keep their unit, and Normal is sent as the CSS keyword.
		page.Edit.Commands.SetLineHeight.Execute(new HtmlLineHeight(18, HtmlSizeUnit.Pixels));
		Assert.Equal("18px", page.LastFormat.GetProperty("lineheight").GetString());
		page.Edit.Commands.SetLineHeight.Execute(HtmlLineHeight.Normal);
		Assert.Equal("normal", page.LastFormat.GetProperty("lineheight").GetString());
	}

	[Fact]
	public void ColoursAreSentAsHexAndAClearedColourAsAReset() {
		var page = new EditorOnPage();
		page.Edit.Commands.SetForegroundColor.Execute(Colors.Red);
		Assert.Equal("#FF0000", page.LastFormat.GetProperty("color").GetString());
		// Channels are written as two-digit hex: 0, 128 and 255 become 00, 80 and FF.
		page.Edit.Commands.SetBackgroundColor.Execute(Color.FromRgb(0, 128, 255));
		Assert.Equal("#0080FF", page.LastFormat.GetProperty("background").GetString());

		page.Edit.SelectedTextForeground = Colors.Blue;
		page.Edit.SelectedTextForeground = null;
		// Clearing the colour sends no colour value. Instead it lists the property under
		// resetProperties.
		Assert.False(page.LastFormat.TryGetProperty("color", out _));
		Assert.Equal("[\"color\"]", page.LastFormat.GetProperty("resetProperties").GetRawText());
	}

	[Fact]
	public void TableFormInsertsItsBoundedSizeAndTableCommandsNameTheOperation() {
		var page = new EditorOnPage();
		// The table form reaches the editor through its form tracker, so one is set before the
		// form is used.
		page.Edit.FormTracker = new HtmlEditFormTracker(page.Edit, page.Edit.HtmlEditWebView);
		var form = new InsertTableViewModel { HtmlEdit = page.Edit };
		// Twelve increments stop at the upper bound of ten rows.
		for(int i = 0; i < 12; i++)
			form.IncreaseRowsCommand.Execute(null);
		form.DecreaseColumnsCommand.Execute(null);
		form.ApplyCommand.Execute(null);
		// The arguments are the row count, then the column count.
		Assert.Equal("[10,2]", JsonSerializer.Serialize(page.Last("insertTable").Args));

		// Table operations stay disabled until the selection format reports a table.
		Assert.False(page.Edit.Commands.DeleteTableRow.CanExecute(null));
		page.Select(Word, new { isTable = true });
		Assert.True(page.Edit.Commands.DeleteTableRow.CanExecute(null));
		// Inside a table, inserting another table is disabled.
		Assert.False(page.Edit.Commands.InsertTable.CanExecute(null));
		page.Edit.Commands.InsertTableColumnLeft.Execute(null);
		Assert.Equal("insertColumnLeft", page.Last("executeTableOperation").Args[0].GetString());
	}

	[Fact]
	public void HyperlinkFormLinksTheSelectionAndClearingUnlinksTheLinkRange() {
		var page = new EditorOnPage();
		// The selected text pre-fills the form's text field.
		page.Select(new { index = 6, length = 5 }, new { }, "mundo");
		var form = new HyperlinkSettingViewModel { HtmlEdit = page.Edit };
		Assert.Equal("mundo", form.Text);
		// Apply stays disabled until a URL is entered.
		Assert.False(form.ApplyCommand.CanExecute(null));
		form.Url = "https://example.org";
		form.ApplyCommand.Execute(null);
		// setHyperlink gets the link text and URL, then the range to link.
		Assert.Equal("[{\"text\":\"mundo\",\"url\":\"https://example.org\"},{\"index\":6,\"length\":5}]", JsonSerializer.Serialize(page.Last("setHyperlink").Args));

		// A caret inside the link carries the link's own range in the format.
		page.Select(new { index = 8, length = 0 }, new { link = "https://example.org", linkText = "mundo", linkRange = new { index = 6, length = 5 } });
		Assert.Equal(("mundo", new HtmlSelectionRange(6, 5)), (page.Edit.SelectedTextHyperlink.Text, page.Edit.SelectedTextHyperlink.Range));
		page.Edit.SelectedTextHyperlink = null;
		// Clearing unlinks the whole link range, not the empty caret range.
		Assert.Equal("[{\"index\":6,\"length\":5}]", JsonSerializer.Serialize(page.Last("clearHyperlink").Args));
	}
}

public class HtmlEditCallbackTests {
	[Fact]
	public void SelectionCallbackSetsTheSelectionStateWithoutSendingItBack() {
		var page = new EditorOnPage();
		var edit = page.Edit;
		var ranges = new List<HtmlSelectionRange>();
		edit.SelectionChanged += (s, e) => ranges.Add(e.NewValue);
		// The call count is taken before the callback, to show below that handling it sends
		// nothing back to the page.
		int calls = page.Host.Calls.Count;
		// Each format key maps to one editor property; the asserts below check every mapping.
		page.Select(new { index = 2, length = 5 }, new {
			bold = true, italic = true, strike = true, color = "#ff0000", header = 2, font = "Georgia", size = "18px",
			list = "ordered", align = "center", indent = 3, lineheight = "1.5"
		}, "hello", new { canUndo = true, canRedo = false });

		Assert.Equal(new[] { new HtmlSelectionRange(2, 5) }, ranges);
		Assert.Equal("hello", edit.SelectedText);
		Assert.Equal(FontAttributes.Bold | FontAttributes.Italic, edit.SelectedTextFontAttributes);
		Assert.Equal(TextDecorations.Strikethrough, edit.SelectedTextDecorations);
		Assert.Equal(Colors.Red, edit.SelectedTextForeground);
		Assert.Equal(HtmlHeadingLevel.Heading2, edit.SelectedTextHeadingLevel);
		Assert.Equal("Georgia", edit.SelectedTextFontFamily);
		Assert.Equal(new HtmlFontSize(18, HtmlSizeUnit.Pixels), edit.SelectedTextFontSize);
		Assert.Equal(HtmlListType.Ordered, edit.SelectedTextListType);
		Assert.Equal(HtmlTextHorizontalAlignment.Center, edit.SelectedTextHorizontalAlignment);
		Assert.Equal(HtmlTextIndent.Level3, edit.SelectedTextIndent);
		Assert.Equal(new HtmlLineHeight(1.5, null), edit.SelectedTextLineHeight);
		Assert.True(edit.Commands.Undo.CanExecute(null));
		Assert.False(edit.Commands.Redo.CanExecute(null));
		// Sending the state back would echo the selection to the page in a loop.
		Assert.Equal(calls, page.Host.Calls.Count);

		edit.Commands.ToggleBold.Execute(null);
		// Bold is already on in the selection, so the toggle sends false.
		Assert.False(page.LastFormat.GetProperty("bold").GetBoolean());
		edit.Commands.SetHeadingLevel.Execute(HtmlHeadingLevel.Heading2);
		// Choosing the heading level already in force sends 0, which removes the heading.
		Assert.Equal(0, page.LastFormat.GetProperty("header").GetInt32());
	}

	[Fact]
	public void TextCallbackClearsTheSelectedTextAndMovesTheCaret() {
		var page = new EditorOnPage();
		page.Select(new { index = 0, length = 4 }, new { bold = true }, "Hola");
		// The text callback passes the undo and redo history first and the new range second.
		page.Host.Callback("OnTextChanged", new { canUndo = true, canRedo = true }, new { index = 5, length = 0 });
		// The selected text is cleared and the caret moves, while the format read from the last
		// selection stays.
		Assert.Equal("", page.Edit.SelectedText);
		Assert.Equal(new HtmlSelectionRange(5, 0), page.Edit.SelectionRange);
		Assert.Equal(FontAttributes.Bold, page.Edit.SelectedTextFontAttributes);
		Assert.True(page.Edit.Commands.Redo.CanExecute(null));
	}
}
