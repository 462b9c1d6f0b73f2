/*
 * Builds and drives the toolbar pages for an HtmlEdit editor: a page per ToolbarState, each filled
 * with buttons that the editor's command set produces. Assigning Owner tears down the previous
 * editor's pages and subscriptions, then builds a fresh page for every state and subscribes to the
 * new editor's events. The editor's ToolbarState changes pick which page is selected, and its
 * UIChanged event refreshes the checked state and selected colors of that page's items. All page
 * builders read Owner.Commands, so they only run after Owner is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using DevExpress.Maui.Controls;
using DevExpress.Maui.HtmlEditor.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.HtmlEditor {
    [ContentProperty("")]
    public class HtmlEditToolbar : DXToolbar {
        /// <summary>
        /// Any change of Owner, including to null, runs OnHtmlEditChanged with the old and new
        /// editors, which rebuilds all pages.
        /// </summary>
        public static readonly BindableProperty OwnerProperty = BindableProperty.Create("Owner", typeof(HtmlEdit), typeof(HtmlEditToolbar), null,
            BindingMode.OneWay, null, (x, ov, nv) => ((HtmlEditToolbar)x).OnHtmlEditChanged(ov as HtmlEdit, nv as HtmlEdit));
        /// <summary>
        /// Returns the base collection unchanged and is only hidden from editor browsing.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public new ObservableCollection<ToolbarElementBase> Items { get { return base.Items; } }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public new ReadOnlyObservableCollection<ToolbarPage> Pages { get { return base.Pages; } }
        /// <summary>
        /// Maps each ToolbarState to its built page, or to null for Hidden and for states with no
        /// builder; it is filled and cleared only in OnHtmlEditChanged.
        /// </summary>
        Dictionary<ToolbarState, ToolbarPage> DefaultPages { get; } = new Dictionary<ToolbarState, ToolbarPage>();
        public HtmlEdit Owner {
            get { return (HtmlEdit)GetValue(OwnerProperty); }
            set { SetValue(OwnerProperty, value); }
        }
        /// <summary>
        /// Picks a builder by state; Hidden and any state not matched yield null, and every built
        /// page has its back button turned off.
        /// </summary>
        ToolbarPage CreateDefaultPage(ToolbarState state) {
            var toolbarPage =
                state == ToolbarState.Hidden ? null :
                state == ToolbarState.Default ? CreateDefaultInitialToolbar() :
                state == ToolbarState.TablePickerOpened ? CreateTableToolbar() :
                state == ToolbarState.FontColorPickedOpened ? CreateDefaultSelectForegroundColorToolbar() :
                state == ToolbarState.TextBackgroundColorPickerOpened ? CreateDefaultSelectBackgroundColorToolbar() :
                state == ToolbarState.TextFormatViewOpened ? CreateDefaultTextSettingsToolbar() :
                state == ToolbarState.InsertTableViewOpened ? CreateDefaultInsertTableToolbar() :
                state == ToolbarState.LineSpacingPickerOpened ? CreateDefaultLineSpacingToolbar() :
                state == ToolbarState.EmbedImageViewOpened ? CreateImageToolbar() : null;
            if (toolbarPage != null) toolbarPage.ShowBackButton = false;
            return toolbarPage;
        }
        /// <summary>
        /// Teardown comes first so that events from the old editor no longer reach this toolbar and
        /// its pages do not stay next to the new ones.
        /// </summary>
        void OnHtmlEditChanged(HtmlEdit oldHtmlEdit, HtmlEdit newHtmlEdit) {
            if (oldHtmlEdit != null) {
                oldHtmlEdit.PropertyChanged -= OnHtmlEditPropertyChanged;
                oldHtmlEdit.UIChanged -= OnUIChanged;
                foreach (var page in DefaultPages.Values) Items.Remove(page);
                // Iterates a copy because removing from Items while enumerating it would throw;
                // the non-page items removed here are the buttons GenerateToolbar put straight
                // into Items for the default page.
                foreach (var item in new List<ToolbarElementBase>(Items)) if (!(item is ToolbarPage)) Items.Remove(item);
                DefaultPages.Clear();
            }
            if (newHtmlEdit != null) {
                newHtmlEdit.PropertyChanged += OnHtmlEditPropertyChanged;
                newHtmlEdit.UIChanged += OnUIChanged;
                // Owner already holds the new editor when this callback runs, so the builders
                // called here read the new editor's commands.
                foreach (var page in Enum.GetValues(typeof(ToolbarState))) {
                    var toolbarPage = CreateDefaultPage((ToolbarState)page);
                    DefaultPages.Add((ToolbarState)page, toolbarPage);
                    if (toolbarPage != null) {
                        // Each page is named after its state, for example "TablePickerOpened".
                        toolbarPage.Name = ((ToolbarState)page).ToString();
                        Items.Add(toolbarPage);
                    }
                    if ((ToolbarState)page == ToolbarState.Default) toolbarPage.ShowBackButton = false;
                }
            }
            // Runs even when the new editor is null; UpdateCurrentToolbar then returns at once.
            UpdateCurrentToolbar();
        }
        /// <summary>
        /// Only the selected page is refreshed; other pages are brought up to date when
        /// UpdateCurrentToolbar selects them.
        /// </summary>
        void OnUIChanged(object sender, EventArgs e) {
            UpdateToolbarState(SelectedPage);
        }
        /// <summary>
        /// A color picker that reads its current color from the editor through GetColor, so one
        /// type serves both foreground and background pages.
        /// </summary>
        class HtmlToolbarColorSelectorItem : ToolbarColorSelector, IHtmlToolbarItem {
            public Func<HtmlEdit, Color> GetColor { get; set; }
            public void UpdateState(HtmlEdit edit) {
                SelectedColor = GetColor(edit);
            }
        }
        /// <summary>
        /// Toggle buttons are handled before the IHtmlToolbarItem check and then skipped with
        /// continue, so each item is updated in only one way.
        /// </summary>
        void UpdateToolbarState(ToolbarPage selectedPage) {
            if (selectedPage == null) return;
            foreach (var item in selectedPage.Items) {
                var toggleButton = item as ToolbarToggleButton;
                if (toggleButton != null) {
                    this.UpdateBarItemState(toggleButton);
                    continue;
                }
                var htmlItem = item as IHtmlToolbarItem;
                if (htmlItem != null) htmlItem.UpdateState(Owner);
            }
        }
        /// <summary>
        /// Leaves IsChecked unchanged when the command has no extension or no selection delegate;
        /// passing CommandParameter lets each line-height toggle test its own value.
        /// </summary>
        void UpdateBarItemState(ToolbarToggleButton item) {
            var extension = Owner.Commands.GetExtension(item.Command);
            if (extension == null || extension.IsSelectedDelegate == null) return;
            item.IsChecked = extension.IsSelectedDelegate(Owner, item.CommandParameter);
        }
        /// <summary>
        /// Only a ToolbarState change switches pages; other property changes are ignored here.
        /// </summary>
        void OnHtmlEditPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            if (e.PropertyName == "ToolbarState")
                UpdateCurrentToolbar();
        }
        /// <summary>
        /// With no owner nothing is selected or changed.
        /// </summary>
        void UpdateCurrentToolbar() {
            if (Owner == null)
                return;
            ToolbarPage page;
            // For Hidden, or a state missing from the map, page stays null, so SelectedPage is
            // cleared and no item refresh happens.
            DefaultPages.TryGetValue(Owner.ToolbarState, out page);
            SelectedPage = page;
            if (page != null)
                UpdateToolbarState(page);
        }
        /// <summary>
        /// The reset button is pinned left, followed by a title button that has no command.
        /// </summary>
        ToolbarPage CreateImageToolbar() {
            ToolbarPage page = new ToolbarPage();
            GenerateToolbar(page, new HtmlEditCommandIds[] {
                HtmlEditCommandIds.ResetToolbarState,
            }, true, false);
            page.Items.Add(new ToolbarButton { Content = HtmlEditLocalizer.GetString(HtmlEditStringId.InsertImage_Title) });
            return page;
        }
        ToolbarPage CreateDefaultLineSpacingToolbar() {
            ToolbarPage page = new ToolbarPage();
            GenerateToolbar(page, new HtmlEditCommandIds[] {
                HtmlEditCommandIds.ResetToolbarState,
            }, true, false);
            // Six line heights from 1 to 3 become six toggle buttons, each bound to SetLineHeight
            // with its own HtmlLineHeight parameter.
            List<double> lineHeights = new List<double>();
            lineHeights.Add(1);
            lineHeights.Add(1.15);
            lineHeights.Add(1.5);
            lineHeights.Add(2);
            lineHeights.Add(2.5);
            lineHeights.Add(3);
            foreach (var lineHeight in lineHeights) {
                // The label uses the current culture, so 1.15 may show as "1,15".
                var item = new ToolbarToggleButton { Command = this.Owner.Commands.SetLineHeight, CommandParameter = new HtmlLineHeight(lineHeight, null), Content = lineHeight.ToString() };
                UpdateBarItemState(item);
                page.Items.Add(item);
            }
            return page;
        }
        ToolbarPage CreateDefaultSelectForegroundColorToolbar() {
            return CreateColorToolbarCore(Owner.Commands.SetForegroundColor, x => x.SelectedTextForeground);
        }
        ToolbarPage CreateDefaultSelectBackgroundColorToolbar() {
            return CreateColorToolbarCore(Owner.Commands.SetBackgroundColor, x => x.SelectedTextBackground);
        }
        /// <summary>
        /// Shared by both color pages; the initial color is read from the editor before the
        /// selector is added, so the page opens showing the current value.
        /// </summary>
        ToolbarPage CreateColorToolbarCore(ICommand command, Func<HtmlEdit, Color> getColor) {
            ToolbarPage page = new ToolbarPage();
            GenerateToolbar(page, new HtmlEditCommandIds[] {
                HtmlEditCommandIds.ResetToolbarState,
            }, true, false);
            var item = new HtmlToolbarColorSelectorItem { Command = command, GetColor = getColor };
            item.UpdateState(Owner);
            page.Items.Add(item);
            return page;
        }
        ToolbarPage CreateDefaultTextSettingsToolbar() {
            ToolbarPage page = new ToolbarPage();
            GenerateToolbar(page, new HtmlEditCommandIds[] {
                HtmlEditCommandIds.ResetToolbarState,
                HtmlEditCommandIds.ToggleFontBold,
                HtmlEditCommandIds.ToggleFontItalic,
                HtmlEditCommandIds.ToggleFontUnderline,
                HtmlEditCommandIds.ToggleFontStrikethrough,
                HtmlEditCommandIds.DecreaseFontSize,
                HtmlEditCommandIds.IncreaseFontSize
            }, true, false);
            return page;
        }
        /// <summary>
        /// Unlike the other secondary pages, the reset button is not pinned left here.
        /// </summary>
        ToolbarPage CreateDefaultInsertTableToolbar() {
            ToolbarPage page = new ToolbarPage();
            GenerateToolbar(page, new HtmlEditCommandIds[] {
                HtmlEditCommandIds.ResetToolbarState
            }, false, false);
            page.Items.Add(new ToolbarButton { Content = HtmlEditLocalizer.GetString(HtmlEditStringId.InsertTable_Title) });
            return page;
        }
        /// <summary>
        /// Fills the base toolbar's own default page; fixRight pins the final HideKeyboard button
        /// and its preceding separator to the right.
        /// </summary>
        ToolbarPage CreateDefaultInitialToolbar() {
            ToolbarPage resultPage = base.DefaultPage;
            GenerateToolbar(resultPage, new HtmlEditCommandIds[]
            {
                HtmlEditCommandIds.ShowTextSettings,
                HtmlEditCommandIds.ToggleFontBold,
                HtmlEditCommandIds.ToggleFontItalic,
                HtmlEditCommandIds.ToggleFontUnderline,
                HtmlEditCommandIds.ToggleFontStrikethrough,
                HtmlEditCommandIds.ShowEmbedHyperlinkSettings,
                HtmlEditCommandIds.ShowEmbedImageSettings,
                HtmlEditCommandIds.ShowForegroundColorSettings,
                HtmlEditCommandIds.ShowBackgroundColorSettings,
                HtmlEditCommandIds.DecreaseIndent,
                HtmlEditCommandIds.IncreaseIndent,
                HtmlEditCommandIds.DecreaseFontSize,
                HtmlEditCommandIds.IncreaseFontSize,
                HtmlEditCommandIds.ShowLineSpacingSettings,
                HtmlEditCommandIds.ShowFontFamilySettings,
                HtmlEditCommandIds.InsertTable,
                HtmlEditCommandIds.None,
                HtmlEditCommandIds.HideKeyboard,
            }, false, true);
            return resultPage;
        }
        /// <summary>
        /// Starts with ShowTextSettings rather than the reset command, and pins HideKeyboard and
        /// its separator right like the default page.
        /// </summary>
        ToolbarPage CreateTableToolbar() {
            ToolbarPage tablePage = new ToolbarPage();
            GenerateToolbar(tablePage, new HtmlEditCommandIds[]
            {
                HtmlEditCommandIds.ShowTextSettings,
                HtmlEditCommandIds.InsertTableRowAbove,
                HtmlEditCommandIds.InsertTableRowBelow,
                HtmlEditCommandIds.InsertTableColumnLeft,
                HtmlEditCommandIds.InsertTableColumnRight,
                HtmlEditCommandIds.DeleteTableRow,
                HtmlEditCommandIds.DeleteTableColumn,
                HtmlEditCommandIds.DeleteTable,
                HtmlEditCommandIds.None,
                HtmlEditCommandIds.HideKeyboard,
            }, false, true);
            return tablePage;
        }
        /// <summary>
        /// Turns command ids into buttons in order, and None into a separator. Ids whose command is
        /// null are skipped without output.
        /// </summary>
        void GenerateToolbar(
            ToolbarPage page, HtmlEditCommandIds[] commandIds, bool fixLeft = false, bool fixRight = false) {
            // Cleared only after a button is actually added, so the left pin goes to the first
            // created button, never to a separator.
            bool fixFirstItem = true;
            for (int i = 0; i < commandIds.Length; i++) {
                HtmlEditCommandIds id = commandIds[i];
                if (id == HtmlEditCommandIds.None) {
                    if (page == DefaultPage)
                        Items.Add(new ToolbarSeparator());
                    else
                        page.Items.Add(new ToolbarSeparator());
                } else {
                    // A command whose extension has a selection delegate becomes a toggle, checked
                    // from the editor's current state with a null parameter; others become plain
                    // buttons.
                    Command command = Owner.Commands.GetCommand(id);
                    if (command != null) {
                        ToolbarButton barItem = null;
                        HtmlEditCommands.CommandExtension extension = Owner.Commands.GetExtension(command);
                        if (extension.IsSelectedDelegate != null)
                            barItem = new ToolbarToggleButton { IsChecked = extension.IsSelectedDelegate(Owner, null) };
                        else
                            barItem = new ToolbarButton();
                        if (fixLeft && fixFirstItem)
                            barItem.Placement = ToolbarItemPlacement.Left;
                        // Only the last id, and only in a list with more than one id, is pinned
                        // right; the backward loop then marks the nearest separator found at an
                        // earlier index of page.Items as right-placed too.
                        if (fixRight && i == commandIds.Length - 1 && i > 0) {
                            barItem.Placement = ToolbarItemPlacement.Right;
                            for (int j = i - 1; j >= 0; j--) {
                                if (page.Items[j] is ToolbarSeparator) {
                                    page.Items[j].Placement = ToolbarItemPlacement.Right;
                                    break;
                                }
                            }
                        }


                        barItem.Command = command;
                        // The icon file name is the extension's image name with ".png" appended;
                        // with no image name the button gets no icon.
                        if (!string.IsNullOrEmpty(extension.DefaultImageName))
                            barItem.Icon = new FileImageSource() { File = extension.DefaultImageName + ".png" };

                        // Items for the default page go into the toolbar's own Items, not into the
                        // page, matching where separators go above.
                        if (page == DefaultPage)
                            Items.Add(barItem);
                        else
                            page.Items.Add(barItem);
                        fixFirstItem = false;
                    }
                }
            }
        }
    }
}
