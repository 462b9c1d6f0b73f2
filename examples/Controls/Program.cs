// Runs, once each, the jobs of the control parts that the app does not use, on input given here, and prints what the parts compute.
using System.ComponentModel;
using DevExpress.Maui.Controls;
using DevExpress.Maui.Core;
using DevExpress.Maui.Editors;
using DevExpress.Maui.HtmlEditor;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using Stubs.HtmlEditorScriptHost;

// What a MAUI host sets up before any control is made: the UI thread's dispatcher and the Application.
DispatcherProvider.SetCurrent(new UiThread());
// The app theme starts light; later it is switched to dark and back to print both schemes.
Application.Current = new Application { UserAppTheme = AppTheme.Light };

Console.WriteLine("== Theme from the seed colour #0B57D0 ==");
var theme = new Theme(Color.FromArgb("#0B57D0"));
ThemeManager.Theme = theme;
// Tone indices into each palette, from 0 to 100.
int[] tones = { 0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 95, 99, 100 };
foreach(var (name, palette) in new[] { ("Primary", theme.Primary), ("Secondary", theme.Secondary), ("Tertiary", theme.Tertiary), ("Neutral", theme.Neutral) })
	Console.WriteLine($"{name,-10}" + string.Join(" ", tones.Select(t => $"{t}:{palette[t].ToArgbHex()}")));
Console.WriteLine($"light scheme: Primary {theme.Scheme.Primary.ToArgbHex()}, OnPrimary {theme.Scheme.OnPrimary.ToArgbHex()}, PrimaryContainer {theme.Scheme.PrimaryContainer.ToArgbHex()}, Surface {theme.Scheme.Surface.ToArgbHex()}");
Application.Current.UserAppTheme = AppTheme.Dark;
Console.WriteLine($"dark scheme:  Primary {theme.Scheme.Primary.ToArgbHex()}, OnPrimary {theme.Scheme.OnPrimary.ToArgbHex()}, PrimaryContainer {theme.Scheme.PrimaryContainer.ToArgbHex()}, Surface {theme.Scheme.Surface.ToArgbHex()}");
Application.Current.UserAppTheme = AppTheme.Light;

Console.WriteLine("\n== DXButton and DXToggleButton ==");
// No CommandParameter is set, so the command's parameter prints as "null".
var save = new DXButton { Content = "Save", Command = new Command(p => Console.WriteLine($"Save command ran, parameter: {p ?? "null"}")) };
save.Clicked += (s, e) => Console.WriteLine("Save: Clicked");
Tap(save);
var bold = new DXToggleButton { Content = "Bold", ButtonType = DXButtonType.Outlined, Command = new Command(p => Console.WriteLine($"Bold command ran, parameter: {p}")) };
// TextOf reads the first Label under the button, the one showing its content.
Console.WriteLine($"Save (Accent) text colour {TextOf(save).TextColor.ToArgbHex()}; Bold (Outlined) text colour {TextOf(bold).TextColor.ToArgbHex()}");
bold.CheckedChanged += (s, e) => Console.WriteLine($"Bold: CheckedChanged {e.OldValue} -> {e.NewValue}, text colour {TextOf(bold).TextColor.ToArgbHex()}");
// Two taps on the toggle, so CheckedChanged can report a change in each direction.
Tap(bold);
Tap(bold);
var left = new DXToggleButton { Content = "Left", GroupName = "align" };
var center = new DXToggleButton { Content = "Center", GroupName = "align" };
var alignBar = new Grid { left, center };
DXToggleButton.SetIsGroupScope(alignBar, true);
Tap(left);
Tap(center);
// The line below shows the group after a second tap on an already tapped button.
Tap(center);
Console.WriteLine($"group 'align' after tapping Left, Center, Center: Left {left.IsChecked}, Center {center.IsChecked}");

Console.WriteLine("\n== DXBorder ==");
var border = new DXBorder { Content = "Hola", BindingContext = "card 1", Padding = new Thickness(8, 4), BorderThickness = new Thickness(1), CornerRadius = 6 };
foreach(var child in ((IVisualTreeElement)border).GetVisualChildren())
	Console.WriteLine($"child {child.GetType().Name} '{(child as Label)?.Text}', BindingContext '{((BindableObject)child).BindingContext}'");
// Thickness(8, 4) puts 8 on the left and right and 4 on the top and bottom. With the border of 1,
// padding and border come to 18 wide and 10 high.
Console.WriteLine($"measured in 200x100 (padding 8,4 and border 1 around a label that has no platform size): {((IView)border).Measure(200, 100)}");
border.Content = null;
Console.WriteLine($"children once Content = null: {((IVisualTreeElement)border).GetVisualChildren().Count}");

Console.WriteLine("\n== DXSlider ==");
var slider = new DXSlider { MinValue = 0, MaxValue = 10, TickmarkStep = 2.5 };
slider.ValueChanged += (s, e) => Console.WriteLine($"ValueChanged: {slider.Value}");
// Each step prints the value and bounds: 12.5 is above the maximum, MaxValue 5 falls below the
// current value, and -3 is below the minimum.
foreach(var (what, set) in new (string, Action)[] { ("Value = 7", () => slider.Value = 7), ("Value = 12.5", () => slider.Value = 12.5), ("MaxValue = 5", () => slider.MaxValue = 5), ("Value = -3", () => slider.Value = -3) }) {
	Console.WriteLine(what);
	set();
	Console.WriteLine($"  -> Value {slider.Value} in [{slider.MinValue}, {slider.MaxValue}]");
}
// Read after the loop, once MaxValue is 5 with step 2.5.
Console.WriteLine("tick marks: " + string.Join(" ", ((IVisualTreeElement)slider).GetVisualChildren().OfType<DXSliderTickmark>().Select(x => x.Value)));

Console.WriteLine("\n== DXRangeSlider ==");
var range = new DXRangeSlider { MinValue = 0, MaxValue = 100, StartValue = 20, EndValue = 60 };
// StartValue 75 passes EndValue 60, EndValue 150 passes the maximum, EndValue 10 falls below the
// start, and MinValue 30 lands above the start.
foreach(var (what, set) in new (string, Action)[] { ("StartValue = 75", () => range.StartValue = 75), ("EndValue = 150", () => range.EndValue = 150), ("EndValue = 10", () => range.EndValue = 10), ("MinValue = 30", () => range.MinValue = 30) }) {
	set();
	Console.WriteLine($"{what,-16} -> [{range.StartValue}, {range.EndValue}] in [{range.MinValue}, {range.MaxValue}]");
}

Console.WriteLine("\n== Tab view items and their lengths ==");
var tabs = new ContentPage();
foreach(var header in new[] { "Inbox", "Sent" }) {
	// Each item gets the page as its parent, then a Label as its content.
	var item = new TabViewItem { HeaderText = header, Parent = tabs };
	item.Content = new Label { Text = header + " messages" };
	Console.WriteLine($"tab '{item.HeaderText}' shows " + string.Join(", ", ((IVisualTreeElement)item).GetVisualChildren().Select(x => $"{x.GetType().Name} '{(x as Label)?.Text}'")));
}
// TypeDescriptor finds the converter named by the type's TypeConverter attribute. The texts cover
// auto, star, weighted star, absolute and negative.
var itemLength = TypeDescriptor.GetConverter(typeof(TabItemLength));
foreach(var text in new[] { "Auto", "*", "2.5*", "120", "-5" }) {
	try {
		var length = (TabItemLength)itemLength.ConvertFrom(text);
		Console.WriteLine($"TabItemLength \"{text}\" -> {length} (IsAuto {length.IsAuto}, IsStar {length.IsStar}, IsAbsolute {length.IsAbsolute})");
	} catch(ArgumentException e) {
		Console.WriteLine($"TabItemLength \"{text}\" -> rejected: {e.Message}");
	}
}
var headerLength = TypeDescriptor.GetConverter(typeof(TabHeaderLength));
foreach(var text in new[] { "Auto", "48" })
	Console.WriteLine($"TabHeaderLength \"{text}\" -> {headerLength.ConvertFrom(text)}");
Console.WriteLine($"TabItemLength.Default -> {TabItemLength.Default} (IsDefault {TabItemLength.Default.IsDefault})");

Console.WriteLine("\n== HtmlEdit with its toolbar ==");
var edit = new HtmlEdit { ShowToolbar = true };
((IView)edit).Measure(400, 600);
// The editor is measured before its children are searched; Single() throws unless exactly one
// WebView and one toolbar are found.
var webView = ((IVisualTreeElement)edit).GetVisualChildren().OfType<WebView>().Single();
var toolbar = ((IVisualTreeElement)edit).GetVisualChildren().OfType<HtmlEditToolbar>().Single();
// ScriptHost answers the web view's script calls, records them in Calls, and sends page callbacks
// through Callback.
var page = new ScriptHost(webView);
await edit.SetHtmlSourceAsync(new StringHtmlSource { Html = "<p>Hola mundo</p>" });
Console.WriteLine($"GetHtmlAsync: {await edit.GetHtmlAsync()}");
Console.WriteLine($"toolbar visible before the page has focus: {((IView)toolbar).Visibility == Visibility.Visible}");
((IView)webView).IsFocused = true;
Console.WriteLine($"toolbar visible once it has focus: {((IView)toolbar).Visibility == Visibility.Visible}");
// The arguments follow Deliver's order: RangeInfo, TextFormatInfo, HistoryStateInfo and the
// selected text. Index 0 with length 4 covers "Hola".
page.Callback("OnSelectionChanged", new { index = 0, length = 4 }, new { }, new { canUndo = false, canRedo = false }, "Hola");
Console.WriteLine($"selected '{edit.SelectedText}' at {edit.SelectionRange}");
var items = Descendants(toolbar).OfType<ToolbarButton>().ToList();
// An item shows its icon file name, or its content when it has no file icon.
Console.WriteLine("toolbar: " + string.Join(" ", items.Select(x => (x.Icon as FileImageSource)?.File ?? x.Content)));
// First() throws if no toggle item is bound to ToggleBold.
var boldItem = items.OfType<ToolbarToggleButton>().First(x => x.Command == edit.Commands.ToggleBold);
// Counting first lets the loop print only the calls made by this tap.
int before = page.Calls.Count;
Tap(boldItem);
foreach(var call in page.Calls.Skip(before))
	Console.WriteLine($"client call: {call.Path}.{call.Function}({string.Join(", ", call.Args.Select(x => x.GetRawText()))})");
// Now the page reports bold text and undo history, and the next line reads what the editor and
// toolbar took from it.
page.Callback("OnSelectionChanged", new { index = 0, length = 4 }, new { bold = true }, new { canUndo = true, canRedo = false }, "Hola");
Console.WriteLine($"after the page reports the bold selection: FontAttributes {edit.SelectedTextFontAttributes}, toolbar Bold checked {boldItem.IsChecked}, Undo enabled {edit.Commands.Undo.CanExecute(null)}");

// Calls the button's Clicked handler directly, with no press or release.
static void Tap(IButton button) => button.Clicked();
static Label TextOf(IVisualTreeElement view) => Descendants(view).OfType<Label>().First();
// Pre-order: each child comes before its own descendants.
static IEnumerable<IVisualTreeElement> Descendants(IVisualTreeElement element) => element.GetVisualChildren().SelectMany(x => Descendants(x).Prepend(x));

/// <summary>The UI thread of a host with no message loop: work runs at once on the calling thread.</summary>
sealed class UiThread : IDispatcher, IDispatcherProvider {
	/// <summary>
	/// Callers never need to marshal, since all work runs on the calling thread.
	/// </summary>
	public bool IsDispatchRequired => false;
	public bool Dispatch(Action action) { action(); return true; }
	/// <summary>
	/// The delay is ignored, so delayed work runs at once.
	/// </summary>
	public bool DispatchDelayed(TimeSpan delay, Action action) { action(); return true; }
	/// <summary>
	/// Anything that asks for a dispatcher timer fails here.
	/// </summary>
	public IDispatcherTimer CreateTimer() => throw new NotSupportedException();
	/// <summary>
	/// Every thread gets this same dispatcher.
	/// </summary>
	public IDispatcher GetForCurrentThread() => this;
}
