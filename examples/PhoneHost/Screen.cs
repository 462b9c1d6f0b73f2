// The phone's screen: the page shown, read from its visual tree as numbered lines, with what a tap, typing or a pick does on each.
using System.Collections;
using System.Reflection;
using DevExpress.Maui.CollectionView;
using DevExpress.Maui.Editors;
using DevExpress.Maui.Editors.Internal;

namespace PhoneHost;

/// <summary>
/// Read builds a Screen by walking the window's visual tree depth-first and recording one Line per
/// element a user could see or act on, in the order met. Elements keeps those lines with their
/// actions, and Text renders them as a header followed by a numbered listing. A line is acted on by
/// its position in Elements, so the numbering in Text and the list order must stay in step.
/// </summary>
sealed class Screen
{
    /// <summary>
    /// Text is what the listing prints. Tap, Type and Pick stay null where the element has no such
    /// action. Type takes the raw string to put in. Pick takes an index into the choices printed in
    /// braces.
    /// </summary>
    public sealed record Line(string Text, Action? Tap = null, Action<string>? Type = null, Action<int>? Pick = null);

    /// <summary>
    /// The tap-raising method is non-public, so it is looked up once by reflection. SendTaps calls
    /// it with the view as the first argument and null as the second.
    /// </summary>
    static readonly MethodInfo SendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!;

    /// <summary>
    /// Element i is printed as number i + 1 in Text, so the first element appears as "1.".
    /// </summary>
    public readonly List<Line> Elements = new();
    /// <summary>
    /// Set only by Read, once every element has been added.
    /// </summary>
    public string Text { get; private set; } = "";

    /// <summary>The shell's page, its flyout when open and the modal pages over it, as the user sees them.</summary>
    public static Screen Read(Window window)
    {
        var screen = new Screen();
        var lines = new List<string>();
        Page page = window.Page;
        // For a Shell, the shown page is its CurrentPage, falling back to the shell itself when
        // that is null. Any other page is shown as it is.
        Page shown = page is Shell shell ? shell.CurrentPage ?? page : page;
        // The route is empty for windows without a Shell, so the header then reads "==  | title".
        string route = page is Shell s ? s.CurrentState?.Location?.ToString() ?? "" : "";
        // An empty or null title leaves the header ending in "| ". The job tests wait on headers
        // such as "== //MainPage | ".
        lines.Add($"== {route} | {shown?.Title}");
        if (shown != null)
        {
            screen.Walk(shown);
            // Toolbar items come after the page's own elements. A tap goes through the menu item
            // controller, as a real tap on the item would.
            foreach (ToolbarItem item in shown.ToolbarItems)
                screen.Add("toolbar", item.Text, () => ((IMenuItemController)item).Activate());
        }
        // The flyout is listed only while it is open. Its marker line is just "[flyout]" because
        // Add trims the trailing space.
        if (page is Shell open && open.FlyoutIsPresented)
        {
            screen.Add("[flyout]", "");
            if (((IShellController)open).FlyoutHeader is View header)
                screen.Walk(header);
            // GenerateFlyoutGrouping yields groups, which are flattened here. Each entry shows a
            // shell item's title or a menu item's text. Selecting goes through the shell's own
            // flyout handler.
            foreach (Element entry in ((IShellController)open).GenerateFlyoutGrouping().SelectMany(x => x))
                screen.Add("menu", (entry as BaseShellItem)?.Title ?? (entry as MenuItem)?.Text, () => ((IShellController)open).OnFlyoutItemSelected(entry));
        }
        // Each modal page comes after the page and the flyout, under its own "[popup]" marker
        // line, followed by its elements.
        foreach (Page modal in page.Navigation.ModalStack)
        {
            screen.Add("[popup]", modal.Title);
            screen.Walk(modal);
        }
        // Numbers are right-aligned in three columns. For example, the element at index 0 with
        // text "label Hola" prints as "  1. label Hola".
        for (int i = 0; i < screen.Elements.Count; i++)
            lines.Add($"{i + 1,3}. {screen.Elements[i].Text}");
        screen.Text = string.Join(Environment.NewLine, lines);
        return screen;
    }

    /// <summary>
    /// Kind and text are joined by a space and trimmed at the end, so null or empty text leaves
    /// only the kind.
    /// </summary>
    void Add(string kind, string? text, Action? tap = null, Action<string>? type = null, Action<int>? pick = null) =>
        Elements.Add(new Line((kind + " " + text).TrimEnd(), tap, type, pick));

    /// <summary>
    /// A hidden element is skipped together with everything under it. A recognised control adds its
    /// line and usually returns without descending. Anything else, and a button with controls
    /// inside it, falls through to the tap-gesture check and then to its children. In a type switch
    /// the first matching case wins, so the specific editors must stay above the EditBase case.
    /// </summary>
    void Walk(IVisualTreeElement node)
    {
        if (node is VisualElement { IsVisible: false })
            return;
        // The " (disabled)" suffix is added to the line, but the actions are still attached.
        string off = node is VisualElement { IsEnabled: false } ? " (disabled)" : "";
        switch (node)
        {
            // A label that has a tap gesture skips this case and is listed by the generic "tap"
            // line below. Formatted text is preferred over Text, and blank labels add nothing.
            case Label label when !HasTap(label):
                string text = label.FormattedText?.ToString() ?? label.Text;
                if (!string.IsNullOrWhiteSpace(text))
                    Add("label", text);
                return;
            case IButton button when node is View view:
                // A tap on a button reaches its tap gestures too.
                Add("button", TextOf(view) + off, () => { button.Clicked(); SendTaps(view); });
                // The walk descends only when the button holds other controls, so its own label
                // texts are not listed twice. A break reaches the tap check and the child walk
                // below. If the button also has a tap gesture, that check adds a second "tap" line
                // for it.
                if (HasInteractive(view))
                    break;
                return;
            // A password shows one '*' per character, and null text shows none. Typing sets Text
            // directly.
            case TextEditBase edit:
                // A tap on an editor is a tap on its end icon, where it shows one.
                Add("edit", Edit(edit, edit is PasswordEdit ? new string('*', edit.Text?.Length ?? 0) : edit.Text) + off, EndIcon(edit), x => edit.Text = x);
                return;
            case NumericEdit numeric:
                // Typed text is parsed by decimal.Parse in the current culture. Text that cannot
                // be parsed throws from the Type action.
                Add("edit", Edit(numeric, numeric.DisplayText) + off, EndIcon(numeric), x => numeric.Value = decimal.Parse(x));
                return;
            case DateEdit date:
                // An empty string clears the date to null, and anything else goes through
                // DateTime.Parse in the current culture. The experience job test types both.
                Add("date", Edit(date, date.DisplayText) + off, EndIcon(date), x => date.Date = x == "" ? null : DateTime.Parse(x));
                return;
            case TimeEdit time:
                Add("time", Edit(time, time.DisplayText) + off, EndIcon(time), x => time.TimeSpan = TimeSpan.Parse(x));
                return;
            case ComboBoxEdit combo:
                // The combo line shows the current text followed by the indexed choices. It can
                // only be picked by index, not typed into.
                Add("combo", Edit(combo, combo.DisplayText) + Choices(combo.ItemsSource, combo.DisplayMember) + off, EndIcon(combo), pick: x => combo.SelectedIndex = x);
                return;
            case EditBase other:
                // Any other editor gets its text and end icon but no Type or Pick action.
                Add("edit", Edit(other, other.DisplayText) + off, EndIcon(other));
                return;
            case InputView input:
                Add("entry", $"{input.Placeholder}: \"{input.Text}\"{off}", type: x => input.Text = x);
                return;
            // The tap sets true unless the box is already true, so an unset (null) state becomes
            // checked.
            case CheckEdit check:
                Add("check", $"[{(check.IsChecked == true ? "x" : " ")}] {check.Label}{off}", () => check.IsChecked = check.IsChecked != true);
                return;
            case CheckBox box:
                Add("check", $"[{(box.IsChecked ? "x" : " ")}]{off}", () => box.IsChecked = !box.IsChecked);
                return;
            case Switch toggle:
                Add("switch", $"[{(toggle.IsToggled ? "on" : "off")}]{off}", () => toggle.IsToggled = !toggle.IsToggled);
                return;
            case RadioButton radio:
                // A tap only ever checks the radio button, never unchecks it.
                Add("radio", $"({(radio.IsChecked ? "o" : " ")}) {radio.Content}{off}", () => radio.IsChecked = true);
                return;
            case Picker picker:
                // Items are read through IPicker by position, so they are the display strings the
                // picker shows. Choices then prints them as they are, with no member.
                var choices = Enumerable.Range(0, ((IPicker)picker).GetCount()).Select(i => ((IPicker)picker).GetItem(i)).ToList();
                Add("picker", $"{picker.Title}: \"{picker.SelectedItem}\"{Choices(choices, null)}{off}", pick: x => picker.SelectedIndex = x);
                return;
            case DatePicker datePicker:
                // The date is shown in the current culture's short date form and typed back
                // through DateTime.Parse.
                Add("date", $"{datePicker.Date:d}{off}", type: x => datePicker.Date = DateTime.Parse(x));
                return;
            case TimePicker timePicker:
                Add("time", $"{timePicker.Time}{off}", type: x => timePicker.Time = TimeSpan.Parse(x));
                return;
            // Only the rows the collection view has created as visual children are listed, and a
            // tap raises ItemTap with the row's position.
            case DXCollectionView list:
                var rows = ((IVisualTreeElement)list).GetVisualChildren();
                for (int i = 0; i < rows.Count; i++)
                {
                    // A for loop's variable is shared by every lambda, so without this copy every
                    // row's tap would use the final count.
                    int index = i;
                    Add("item", TextOf((View)rows[i]), () => list.ItemTap(index));
                    if (HasInteractive(rows[i]))
                        Walk(rows[i]);
                }
                return;
            case ItemsView items when items.ItemsSource != null:
                foreach (object item in items.ItemsSource)
                {
                    // A template selector picks the template per item. With no template, the row
                    // is a Label showing the item's ToString.
                    DataTemplate? template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
                    View view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                    // As on the platform, the row sits in the list: bindings to its ancestors find them.
                    view.Parent = items;
                    view.BindingContext = item;
                    // The tap sets SelectedItem, which needs the ItemsView to be selectable.
                    Add("item", TextOf(view), () => (items as SelectableItemsView)!.SelectedItem = item);
                    if (HasInteractive(view))
                        Walk(view);
                }
                return;
        }
        // This is reached when no case returned: after a button, an unrecognised element, or an
        // ItemsView with no source. An element with a tap gesture lists its inner text and
        // descends only if it holds other controls.
        if (node is View tappable && HasTap(tappable))
        {
            Add("tap", TextOf(tappable) + off, () => SendTaps(tappable));
            if (!HasInteractive(tappable))
                return;
        }
        foreach (IVisualTreeElement child in node.GetVisualChildren())
            Walk(child);
    }

    /// <summary>
    /// The action is given only when an end icon is set and visible. Otherwise the line gets no tap
    /// action.
    /// </summary>
    static Action? EndIcon(EditBase edit) =>
        edit.EndIcon != null && edit.IsEndIconVisible ? ((DevExpress.Maui.Editors.Internal.IEditController)edit).SendEndIconClicked : null;

    static void SendTaps(View view)
    {
        // The recognizers are copied to a list first, so a handler that changes them does not
        // disturb this loop.
        foreach (TapGestureRecognizer tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
            SendTapped.Invoke(tap, new object?[] { view, null });
    }

    static string Edit(EditBase edit, string? text)
    {
        // The label text is used, or the placeholder when the label is null. An empty label still
        // wins, because ?? only falls back on null.
        string line = $"{edit.LabelText ?? edit.PlaceholderText}: \"{text}\"";
        // The placeholder is shown in brackets only when both label and placeholder are non-empty.
        // For example, label "Nombre", empty placeholder and bottom text "Obligatorio" give
        // `Nombre: "x" (Obligatorio)`.
        if (!string.IsNullOrEmpty(edit.LabelText) && !string.IsNullOrEmpty(edit.PlaceholderText))
            line += $" [{edit.PlaceholderText}]";
        return string.IsNullOrEmpty(edit.BottomText) ? line : $"{line} ({edit.BottomText})";
    }

    static string Choices(IEnumerable? items, string? member)
    {
        // A null source adds nothing, while an empty one prints " {}".
        if (items == null)
            return "";
        // With a member name, the value is read by reflection from each item's runtime type, and a
        // missing property prints blank. For example, items "38" and "40" with no member give " {0
        // 38 | 1 40}".
        var texts = items.Cast<object>().Select((x, i) => $"{i} {(member == null ? x : x?.GetType().GetProperty(member)?.GetValue(x))}").ToList();
        return texts.Count == 0 ? " {}" : " {" + string.Join(" | ", texts) + "}";
    }

    /// <summary>An element's own text, else the texts of the labels inside it.</summary>
    static string TextOf(View view)
    {
        // Only a non-empty string Text property counts. Otherwise the text falls back to the
        // labels inside.
        if (view.GetType().GetProperty("Text")?.GetValue(view) is string { Length: > 0 } own)
            return own;
        var texts = new List<string>();
        Collect(view, texts);
        // An image button with no label text shows its file name in parentheses, such as
        // "(cvclip.png)". Tests tap that text.
        if (texts.Count == 0 && view is ImageButton { Source: FileImageSource image })
            texts.Add($"({image.File})");
        return string.Join(" | ", texts);
    }

    /// <summary>
    /// Gathers every visible, non-blank label under the node, depth-first. TextOf joins them with "
    /// | ".
    /// </summary>
    static void Collect(IVisualTreeElement node, List<string> texts)
    {
        if (node is VisualElement { IsVisible: false })
            return;
        if (node is Label label && !string.IsNullOrWhiteSpace(label.FormattedText?.ToString() ?? label.Text))
            texts.Add(label.FormattedText?.ToString() ?? label.Text);
        foreach (IVisualTreeElement child in node.GetVisualChildren())
            Collect(child, texts);
    }

    /// <summary>Whether a button or tappable element holds something else to act on, to be shown on its own.</summary>
    static bool HasInteractive(IVisualTreeElement node) =>
        node.GetVisualChildren().Any(child => child is not VisualElement { IsVisible: false }
            && (child is IButton or EditBase or InputView or CheckEdit or CheckBox or Switch or Picker or DXCollectionView or ItemsView
                || child is View v && HasTap(v) || HasInteractive(child)));

    /// <summary>
    /// Only tap gesture recognizers count. Swipe, pan and other gestures do not make an element
    /// tappable here.
    /// </summary>
    static bool HasTap(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
}
