/*
 * Exposes the editor's toolbar actions as MAUI Command objects. Each command is built lazily,
 * cached per command id and bound to an operation on the owning HtmlEdit. Reading a command
 * property calls GetCommand or GetCommandWithParameter, which get or add a CommandExtension record
 * for the id. On first use they build the Command from a descriptor picked by a switch, storing
 * its image name, selection test and initial state on that record. A second dictionary maps each
 * built Command back to its record for GetExtension. Every CanExecute except HideKeyboard's goes
 * through IsEnabled, whose per-id flags the Update methods change from table and undo-history
 * state.
 */
namespace DevExpress.Maui.HtmlEditor {
    using System;
    using System.Collections.Generic;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Graphics;
    using DevExpress.Maui.HtmlEditor.Internal;

    /// <summary>
    /// Contains commands used to edit formatted text in the Html Editor.
    /// </summary>
    public class HtmlEditCommands : BindableObject {
        //toolbar 
        public Command Undo => GetCommand(HtmlEditCommandIds.Undo);
        /// <summary>
        /// Undo and Redo take their enabled flag from the history state passed to
        /// UpdateUndoRedoCommandState. While that flag is null, IsEnabled treats it as true.
        /// </summary>
        public Command Redo => GetCommand(HtmlEditCommandIds.Redo);

        /// <summary>
        /// Each of these toggles reports selection by testing its own flag in the selection's font
        /// attributes or text decorations, so a bold and italic selection marks both buttons.
        /// </summary>
        public Command ToggleBold => GetCommand(HtmlEditCommandIds.ToggleFontBold);
        public Command ToggleItalic => GetCommand(HtmlEditCommandIds.ToggleFontItalic);
        public Command ToggleUnderline => GetCommand(HtmlEditCommandIds.ToggleFontUnderline);
        public Command ToggleStrikethrough => GetCommand(HtmlEditCommandIds.ToggleFontStrikethrough);

        /// <summary>
        /// The heading command counts as selected when the selection's heading level equals the
        /// parameter bound to it.
        /// </summary>
        public Command<HtmlHeadingLevel> SetHeadingLevel => GetCommandWithParameter<HtmlHeadingLevel>(HtmlEditCommandIds.SetHeadingLevel);

        /// <summary>
        /// Each alignment toggle is selected only when the selection's alignment equals its own
        /// value, so at most one of the four reports selected at a time.
        /// </summary>
        public Command ToggleLeftAlignment => GetCommand(HtmlEditCommandIds.ToggleLeftAlignment);
        public Command ToggleCenterAlignment => GetCommand(HtmlEditCommandIds.ToggleCenterAlignment);
        public Command ToggleRightAlignment => GetCommand(HtmlEditCommandIds.ToggleRightAlignment);
        public Command ToggleJustifyAlignment => GetCommand(HtmlEditCommandIds.ToggleJustifyAlignment);

        /// <summary>
        /// The list toggles compare the selection's list type. The indent commands carry no
        /// selection test.
        /// </summary>
        public Command ToggleBulletList => GetCommand(HtmlEditCommandIds.ToggleBulletList);
        public Command ToggleOrderedList => GetCommand(HtmlEditCommandIds.ToggleOrderedList);
        public Command IncreaseIndent => GetCommand(HtmlEditCommandIds.IncreaseIndent);
        public Command DecreaseIndent => GetCommand(HtmlEditCommandIds.DecreaseIndent);

        /// <summary>
        /// Colors are compared with object.Equals, so a swatch is selected only when its Color
        /// equals the selection's color.
        /// </summary>
        public Command<Color> SetForegroundColor => GetCommandWithParameter<Color>(HtmlEditCommandIds.SetForegroundColor);
        public Command<Color> SetBackgroundColor => GetCommandWithParameter<Color>(HtmlEditCommandIds.SetBackgroundColor);

        public Command IncreaseFontSize => GetCommand(HtmlEditCommandIds.IncreaseFontSize);
        public Command DecreaseFontSize => GetCommand(HtmlEditCommandIds.DecreaseFontSize);

        public Command<HtmlLineHeight> SetLineHeight => GetCommandWithParameter<HtmlLineHeight>(HtmlEditCommandIds.SetLineHeight);

        /// <summary>
        /// Its CanExecute checks only for a client proxy, so unlike the others it ignores read-only
        /// mode and the record's flag.
        /// </summary>
        public Command HideKeyboard => GetCommand(HtmlEditCommandIds.HideKeyboard);

        /// <summary>
        /// UpdateTableCommandState keeps InsertTable enabled outside a table and the seven row,
        /// column and delete commands below enabled only inside one.
        /// </summary>
        public Command InsertTable => GetCommand(HtmlEditCommandIds.InsertTable);
        /// <summary>
        /// When these seven commands are built, their records get Enabled set to false, so they
        /// start disabled until a table update turns them on.
        /// </summary>
        public Command InsertTableRowAbove => GetCommand(HtmlEditCommandIds.InsertTableRowAbove);
        public Command InsertTableRowBelow => GetCommand(HtmlEditCommandIds.InsertTableRowBelow);
        public Command InsertTableColumnLeft => GetCommand(HtmlEditCommandIds.InsertTableColumnLeft);
        public Command InsertTableColumnRight => GetCommand(HtmlEditCommandIds.InsertTableColumnRight);

        public Command DeleteTableRow => GetCommand(HtmlEditCommandIds.DeleteTableRow);
        public Command DeleteTableColumn => GetCommand(HtmlEditCommandIds.DeleteTableColumn);
        public Command DeleteTable => GetCommand(HtmlEditCommandIds.DeleteTable);

        //inner
        internal Command ResetToolbarState => GetCommand(HtmlEditCommandIds.ResetToolbarState);
        /// <summary>
        /// These three Show commands for colors and line spacing call SetEditingState with a
        /// ToolbarState value. The other internal ones call dedicated Show methods on the editor.
        /// </summary>
        internal Command ShowFontFamilySettings => GetCommand(HtmlEditCommandIds.ShowFontFamilySettings);
        internal Command ShowForegroundColorSettings => GetCommand(HtmlEditCommandIds.ShowForegroundColorSettings);
        internal Command ShowBackgroundColorSettings => GetCommand(HtmlEditCommandIds.ShowBackgroundColorSettings);
        internal Command ShowEmbedHyperlinkSettings => GetCommand(HtmlEditCommandIds.ShowEmbedHyperlinkSettings);
        internal Command ShowEmbedImageSettings => GetCommand(HtmlEditCommandIds.ShowEmbedImageSettings);
        internal Command ShowTextSettings => GetCommand(HtmlEditCommandIds.ShowTextSettings);
        internal Command ShowLineSpacingSettings => GetCommand(HtmlEditCommandIds.ShowLineSpacingSettings);

        /// <summary>
        /// Keyed by the command id cast to int. It gains a record for every id ever requested,
        /// including ids for which no command was built.
        /// </summary>
        Dictionary<int, CommandExtension> CommandInfoIdDictionary { get; } = new Dictionary<int, CommandExtension>();
        /// <summary>
        /// Reverse map from each built Command to its record. It is filled only at creation, so
        /// lookups for any other ICommand find nothing.
        /// </summary>
        Dictionary<Command, CommandExtension> CommandInfoDictionary { get; } = new Dictionary<Command, CommandExtension>();

        /// <summary>
        /// Every command lambda reads Owner, so all commands of this instance route to this one
        /// editor.
        /// </summary>
        internal HtmlEditCommands(HtmlEdit owner) {
            Owner = owner;
        }

        HtmlEdit Owner { get; }

        /// <summary>
        /// Gives the caller the image name, selection test and state for a bound command, or null
        /// for a command this instance did not build.
        /// </summary>
        internal CommandExtension GetExtension(System.Windows.Input.ICommand command) {
            return GetCommandInfo(command);
        }

        /// <summary>
        /// History flags are applied first, then table flags. Each step raises CanExecuteChanged
        /// only for flags it actually changes.
        /// </summary>
        internal void UpdateState(bool isTable, HistoryStateInfo historyStateInfo) {
            UpdateUndoRedoCommandState(historyStateInfo);
            UpdateTableCommandState(isTable);
        }
        /// <summary>
        /// Example: isTable true sets InsertTable's flag to false and the other seven to true. A
        /// second call with true changes nothing and raises no events. For a command not yet built,
        /// only the flag is stored, and the null-conditional call skips the notification.
        /// </summary>
        internal void UpdateTableCommandState(bool isTable) {
            var insertTableCommandInfo = GetCommandInfo(HtmlEditCommandIds.InsertTable);
            // Comparing first avoids redundant CanExecuteChanged events, each of which makes bound
            // controls re-query IsEnabled.
            if(insertTableCommandInfo.State.Enabled != !isTable) {
                insertTableCommandInfo.State.Enabled = !isTable;
                insertTableCommandInfo.Command?.ChangeCanExecute();
            }

            var insertTableRowAboveCommandInfo = GetCommandInfo(HtmlEditCommandIds.InsertTableRowAbove);
            if(insertTableRowAboveCommandInfo.State.Enabled != isTable) {
                insertTableRowAboveCommandInfo.State.Enabled = isTable;
                insertTableRowAboveCommandInfo.Command?.ChangeCanExecute();
            }

            var insertTableRowBelowCommandInfo = GetCommandInfo(HtmlEditCommandIds.InsertTableRowBelow);
            if(insertTableRowBelowCommandInfo.State.Enabled != isTable) {
                insertTableRowBelowCommandInfo.State.Enabled = isTable;
                insertTableRowBelowCommandInfo.Command?.ChangeCanExecute();
            }

            var insertTableColumnLeftCommandInfo = GetCommandInfo(HtmlEditCommandIds.InsertTableColumnLeft);
            if(insertTableColumnLeftCommandInfo.State.Enabled != isTable) {
                insertTableColumnLeftCommandInfo.State.Enabled = isTable;
                insertTableColumnLeftCommandInfo.Command?.ChangeCanExecute();
            }

            var insertTableColumnRightCommandInfo = GetCommandInfo(HtmlEditCommandIds.InsertTableColumnRight);
            if(insertTableColumnRightCommandInfo.State.Enabled != isTable) {
                insertTableColumnRightCommandInfo.State.Enabled = isTable;
                insertTableColumnRightCommandInfo.Command?.ChangeCanExecute();
            }

            var deleteTableRowCommandInfo = GetCommandInfo(HtmlEditCommandIds.DeleteTableRow);
            if(deleteTableRowCommandInfo.State.Enabled != isTable) {
                deleteTableRowCommandInfo.State.Enabled = isTable;
                deleteTableRowCommandInfo.Command?.ChangeCanExecute();
            }

            var deleteTableColumnCommandInfo = GetCommandInfo(HtmlEditCommandIds.DeleteTableColumn);
            if(deleteTableColumnCommandInfo.State.Enabled != isTable) {
                deleteTableColumnCommandInfo.State.Enabled = isTable;
                deleteTableColumnCommandInfo.Command?.ChangeCanExecute();
            }

            var deleteTableCommandInfo = GetCommandInfo(HtmlEditCommandIds.DeleteTable);
            if(deleteTableCommandInfo.State.Enabled != isTable) {
                deleteTableCommandInfo.State.Enabled = isTable;
                deleteTableCommandInfo.Command?.ChangeCanExecute();
            }
        }

        internal void UpdateUndoRedoCommandState(HistoryStateInfo historyStateInfo) {
            // A null history state leaves both flags unchanged.
            if(historyStateInfo == null)
                return;

            var undoCommandInfo = GetCommandInfo(HtmlEditCommandIds.Undo);
            var canUndo = historyStateInfo.CanUndo;
            if(undoCommandInfo.State.Enabled != canUndo) {
                undoCommandInfo.State.Enabled = canUndo;
                undoCommandInfo.Command?.ChangeCanExecute();
            }

            var redoCommandInfo = GetCommandInfo(HtmlEditCommandIds.Redo);
            var canRedo = historyStateInfo.CanRedo;
            if(redoCommandInfo.State.Enabled != canRedo) {
                redoCommandInfo.State.Enabled = canRedo;
                redoCommandInfo.Command?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Read-only mode is not kept in the records, because IsEnabled reads Owner.IsReadOnly
        /// directly. Raising CanExecuteChanged on every built command is therefore enough for bound
        /// controls to pick up the change. Records without a command are skipped.
        /// </summary>
        internal void UpdateReadOnlyState() {
            foreach(var commandInfo in CommandInfoIdDictionary.Values) {
                commandInfo.Command?.ChangeCanExecute();
            }
        }
        /// <summary>
        /// Returns the cached command or builds it on first access. For an id that CreateCommand
        /// has no case for, this returns null and the record added by GetCommandInfo stays without
        /// a command.
        /// </summary>
        internal Command GetCommand(HtmlEditCommandIds command) {
            var commandInfo = GetCommandInfo(command);
            return commandInfo.Command ?? CreateCommand(command, commandInfo);
        }
        internal Command<T> GetCommandWithParameter<T>(HtmlEditCommandIds command) {
            var commandInfo = GetCommandInfo(command);
            // The double cast through object is needed because the record stores a plain Command.
            // The stored object is the Command<T> made in CreateCommand<T>, so the cast succeeds
            // when T matches the id's parameter type, and a null command casts to null.
            return (Command<T>)(object)(commandInfo.Command ?? CreateCommandWithParameter(command, commandInfo));
        }
        /// <summary>
        /// Get-or-add: the first request for an id creates its record, and every later request
        /// returns that same instance.
        /// </summary>
        CommandExtension GetCommandInfo(HtmlEditCommandIds command) {
            if(!CommandInfoIdDictionary.TryGetValue((int)command, out var commandInfo)) {
                commandInfo = new CommandExtension();
                CommandInfoIdDictionary.Add((int)command, commandInfo);
            }

            return commandInfo;
        }

        /// <summary>
        /// Pure lookup that never adds. It returns null for ICommand implementations that are not
        /// MAUI Commands and for Commands missing from the reverse map.
        /// </summary>
        CommandExtension GetCommandInfo(System.Windows.Input.ICommand command) {
            if(command is Command maiCommand) {
                if(!CommandInfoDictionary.TryGetValue(maiCommand, out var commandInfo))
                    return null;

                return commandInfo;
            } else {
                return null;
            }
        }

        /// <summary>
        /// Only the four parameterized ids have cases. Any other id yields a default descriptor
        /// whose Command is null, so nothing is stored and null is returned.
        /// </summary>
        Command CreateCommandWithParameter(HtmlEditCommandIds commandId, CommandExtension commandInfo) {
            var descriptor = commandId switch {
                HtmlEditCommandIds.SetForegroundColor =>
                    CreateCommand<Color>(async color => await Owner?.SetForegroundColor(color), _ => IsEnabled(commandId), (r, p) => object.Equals(r.SelectedTextForeground, p)),
                HtmlEditCommandIds.SetBackgroundColor =>
                    CreateCommand<Color>(async color => await Owner?.SetBackgroundColor(color), _ => IsEnabled(commandId), (r, p) => object.Equals(r.SelectedTextBackground, p)),
                HtmlEditCommandIds.SetLineHeight =>
                    CreateCommand<HtmlLineHeight>(async value => await Owner?.SetLineHeightAsync(value), _ => IsEnabled(commandId), (r, p) => r.SelectedTextLineHeight == p),
                HtmlEditCommandIds.SetHeadingLevel =>
                    CreateCommand<HtmlHeadingLevel>(async value => await Owner?.ToggleHeadingLevel(value), _ => IsEnabled(commandId), (r, p) => r.SelectedTextHeadingLevel == p),
                _ => default
            };
            if(descriptor.Command != null) {
                // A new Command instance is created on every call, so the reverse-map key is
                // always fresh. Callers reach here only when the record has no command yet.
                CommandInfoDictionary.Add(descriptor.Command, commandInfo);

                commandInfo.Command = descriptor.Command;
                commandInfo.DefaultImageName = descriptor.ImageName;
                commandInfo.IsSelectedDelegate = descriptor.IsSelectedAction;
            }
            return descriptor.Command;
        }

        /// <summary>
        /// The execute and can-execute delegates go straight into a new Command&lt;T&gt;. The typed
        /// selection test is wrapped into the object-based signature kept on the record, casting
        /// the parameter back to T when it runs.
        /// </summary>
        CommandDescriptorWithParameter CreateCommand<T>(Action<T> action, Func<T, bool> canExecute, Func<HtmlEdit, T, bool> isSelectedDelegate = null, string imageName = null) {
            return new CommandDescriptorWithParameter(new Command<T>(action, canExecute), imageName, (htmlEdit, x) => isSelectedDelegate(htmlEdit, (T)x));
        }


        /// <summary>
        /// This local initializer is handed only to the seven table-operation descriptors.
        /// </summary>
        Command CreateCommand(HtmlEditCommandIds commandId, CommandExtension commandInfo) {
            void InitTableCommandState(CommandState state) {
                state.Enabled = false;
            }

            // Each ExecuteAction is an async lambda converted to Action, making it async void.
            // Command.Execute returns at the first await and does not wait for the editor
            // operation to finish.
            var descriptor = commandId switch {
                HtmlEditCommandIds.Undo => new CommandDescriptor(ExecuteAction: async () => await Owner?.ClientProxy?.UndoAsync(default), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_undo"),
                HtmlEditCommandIds.Redo => new CommandDescriptor(ExecuteAction: async () => await Owner?.ClientProxy?.RedoAsync(default), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_redo"),
                HtmlEditCommandIds.ToggleFontBold => new CommandDescriptor(ExecuteAction: async () => await Owner?.ToggleFontBold(), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_bold", IsSelectedAction: (r, _) => r.SelectedTextFontAttributes.HasFlag(FontAttributes.Bold)),
                HtmlEditCommandIds.ToggleFontItalic => new CommandDescriptor(ExecuteAction: async () => await Owner?.ToggleFontItalic(), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_italic", IsSelectedAction: (r, _) => r.SelectedTextFontAttributes.HasFlag(FontAttributes.Italic)),
                HtmlEditCommandIds.ToggleFontUnderline => new CommandDescriptor(ExecuteAction: async () => await Owner?.ToggleFontUnderline(), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_underline", IsSelectedAction: (r, _) => r.SelectedTextDecorations.HasFlag(TextDecorations.Underline)),
                HtmlEditCommandIds.ToggleFontStrikethrough => new CommandDescriptor(ExecuteAction: async () => await Owner?.ToggleFontStrikethrough(), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_strikethrough", IsSelectedAction: (r, _) => r.SelectedTextDecorations.HasFlag(TextDecorations.Strikethrough)),
                HtmlEditCommandIds.ToggleLeftAlignment => new CommandDescriptor(ExecuteAction: async () => await Owner?.ToggleAlignment(HtmlTextHorizontalAlignment.Left), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_align_left", IsSelectedAction: (r, _) => r.SelectedTextHorizontalAlignment == HtmlTextHorizontalAlignment.Left),
                HtmlEditCommandIds.ToggleCenterAlignment => new CommandDescriptor(ExecuteAction: async () => await Owner?.ToggleAlignment(HtmlTextHorizontalAlignment.Center), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_align_center", IsSelectedAction: (r, _) => r.SelectedTextHorizontalAlignment == HtmlTextHorizontalAlignment.Center),
                HtmlEditCommandIds.ToggleRightAlignment => new CommandDescriptor(ExecuteAction: async () => await Owner?.ToggleAlignment(HtmlTextHorizontalAlignment.Right), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_align_right", IsSelectedAction: (r, _) => r.SelectedTextHorizontalAlignment == HtmlTextHorizontalAlignment.Right),
                HtmlEditCommandIds.ToggleJustifyAlignment => new CommandDescriptor(ExecuteAction: async () => await Owner?.ToggleAlignment(HtmlTextHorizontalAlignment.Justify), CanExecute: () => IsEnabled(commandId), ImageName: "", IsSelectedAction: (r, _) => r.SelectedTextHorizontalAlignment == HtmlTextHorizontalAlignment.Justify),
                HtmlEditCommandIds.ToggleBulletList => new CommandDescriptor(ExecuteAction: async () => await Owner?.ToggleBulletList(), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_bullet_list", IsSelectedAction: (r, _) => r.SelectedTextListType == HtmlListType.Bullet),
                HtmlEditCommandIds.ToggleOrderedList => new CommandDescriptor(ExecuteAction: async () => await Owner?.ToggleOrderedList(), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_num_list", IsSelectedAction: (r, _) => r.SelectedTextListType == HtmlListType.Ordered),
                HtmlEditCommandIds.IncreaseIndent => new CommandDescriptor(ExecuteAction: async () => await Owner?.IncreaseIndent(), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_indent_right"),
                HtmlEditCommandIds.DecreaseIndent => new CommandDescriptor(ExecuteAction: async () => await Owner?.DecreaseIndent(), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_indent_left"),
                HtmlEditCommandIds.ShowTextSettings => new CommandDescriptor(ExecuteAction: async () => await Owner?.ShowTextSettings(), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_text_settings"),
                HtmlEditCommandIds.ResetToolbarState => new CommandDescriptor(ExecuteAction: async () => await Owner?.ResetEditingState(), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_arrow_back"),
                HtmlEditCommandIds.IncreaseFontSize => new CommandDescriptor(ExecuteAction: async () => await Owner?.IncreaseFontSize(), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_font_size_increase"),
                HtmlEditCommandIds.DecreaseFontSize => new CommandDescriptor(ExecuteAction: async () => await Owner?.DecreaseFontSize(), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_font_size_decrease"),
                HtmlEditCommandIds.HideKeyboard => new CommandDescriptor(ExecuteAction: async () => await Owner?.StopEditing(), CanExecute: () => Owner?.ClientProxy != null, ImageName: "dxre_keyboard"),
                HtmlEditCommandIds.InsertTable => new CommandDescriptor(ExecuteAction: async () => await Owner?.ShowInsertTableSettings(), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_table_insert"),
                HtmlEditCommandIds.InsertTableRowAbove => new CommandDescriptor(ExecuteAction: async () => await Owner?.ExecuteTableOperationAsync(HtmlTableOperation.InsertRowAbove), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_table_insert_row_above", StateInitializer: InitTableCommandState),
                HtmlEditCommandIds.InsertTableRowBelow => new CommandDescriptor(ExecuteAction: async () => await Owner?.ExecuteTableOperationAsync(HtmlTableOperation.InsertRowBelow), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_table_insert_row_below", StateInitializer: InitTableCommandState),
                HtmlEditCommandIds.InsertTableColumnLeft => new CommandDescriptor(ExecuteAction: async () => await Owner?.ExecuteTableOperationAsync(HtmlTableOperation.InsertColumnLeft), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_table_insert_column_left", StateInitializer: InitTableCommandState),
                HtmlEditCommandIds.InsertTableColumnRight => new CommandDescriptor(ExecuteAction: async () => await Owner?.ExecuteTableOperationAsync(HtmlTableOperation.InsertColumnRight), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_table_insert_column_right", StateInitializer: InitTableCommandState),
                HtmlEditCommandIds.DeleteTableRow => new CommandDescriptor(ExecuteAction: async () => await Owner?.ExecuteTableOperationAsync(HtmlTableOperation.DeleteRow), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_table_delete_row", StateInitializer: InitTableCommandState),
                HtmlEditCommandIds.DeleteTableColumn => new CommandDescriptor(ExecuteAction: async () => await Owner?.ExecuteTableOperationAsync(HtmlTableOperation.DeleteColumn), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_table_delete_column", StateInitializer: InitTableCommandState),
                HtmlEditCommandIds.DeleteTable => new CommandDescriptor(ExecuteAction: async () => await Owner?.ExecuteTableOperationAsync(HtmlTableOperation.DeleteTable), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_table_delete", StateInitializer: InitTableCommandState),
                HtmlEditCommandIds.ShowFontFamilySettings => new CommandDescriptor(ExecuteAction: async () => await Owner?.ShowFontFamilySettings(), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_font_family"),
                HtmlEditCommandIds.ShowEmbedHyperlinkSettings => new CommandDescriptor(ExecuteAction: async () => await Owner?.ShowLinkSettings(), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_hyperlink"),
                HtmlEditCommandIds.ShowForegroundColorSettings => new CommandDescriptor(ExecuteAction: async () => await Owner?.SetEditingState(ToolbarState.FontColorPickedOpened), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_text_color"),
                HtmlEditCommandIds.ShowBackgroundColorSettings => new CommandDescriptor(ExecuteAction: async () => await Owner?.SetEditingState(ToolbarState.TextBackgroundColorPickerOpened), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_background_color"),
                HtmlEditCommandIds.ShowLineSpacingSettings => new CommandDescriptor(ExecuteAction: async () => await Owner?.SetEditingState(ToolbarState.LineSpacingPickerOpened), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_line_spacing"),
                HtmlEditCommandIds.ShowEmbedImageSettings => new CommandDescriptor(ExecuteAction: async () => await Owner?.ShowEmbedImageSettings(), CanExecute: () => IsEnabled(commandId), ImageName: "dxre_picture"),
                _ => default
            };
            // A default descriptor, produced for ids with no case here including the parameterized
            // ones, has no ExecuteAction. The record then keeps a null Command and null is
            // returned.
            if(descriptor.ExecuteAction != null) {
                // The command is stored on the record before the reverse-map Add, and both happen
                // before the initializer runs.
                commandInfo.Command = new Command(descriptor.ExecuteAction, descriptor.CanExecute);
                CommandInfoDictionary.Add(commandInfo.Command, commandInfo);

                commandInfo.DefaultImageName = descriptor.ImageName;
                commandInfo.IsSelectedDelegate = descriptor.IsSelectedAction;

                // The initializer runs after the command is stored and overwrites any flag set
                // earlier for this id by an Update call.
                descriptor.StateInitializer?.Invoke(commandInfo.State);
            }
            return commandInfo.Command;
        }

        /// <summary>
        /// Checks run in order: no client proxy gives false, then a missing owner or read-only
        /// editor gives false, then the record's flag decides, with null counting as true. Example:
        /// a built Bold command with a null flag, a proxy and a writable editor is enabled. After
        /// the editor turns read-only and UpdateReadOnlyState runs, it re-queries as disabled.
        /// </summary>
        bool IsEnabled(HtmlEditCommandIds commandId) {
            if(Owner?.ClientProxy == null)
                return false;

            if(Owner?.IsReadOnly ?? true)
                return false;

            if(CommandInfoIdDictionary.TryGetValue((int)commandId, out var commandInfo))
                return commandInfo.State.Enabled ?? true;

            // Not reached for commands built here, because GetCommand creates the record before
            // the command exists.
            return false;
        }


        /// <summary>
        /// Per-id record shared by command construction, the Update methods and GetExtension. State
        /// is created once and never replaced, so a flag set before the command is built stays on
        /// the record until the initializer changes it.
        /// </summary>
        internal class CommandExtension {
            public CommandState State { get; } = new CommandState();
            public Command Command { get; set; }
            /// <summary>
            /// Takes the editor and the command parameter, which plain commands ignore, and reports
            /// whether the control should show as selected.
            /// </summary>
            public Func<HtmlEdit, object, bool> IsSelectedDelegate { get; set; }
            /// <summary>
            /// Image name chosen at creation. It stays null until the command is built.
            /// </summary>
            internal string DefaultImageName { get; set; }
        }

        /// <summary>
        /// Its new Command property hides the base one, so code reading an instance through a
        /// CommandExtension reference sees the base property.
        /// </summary>
        class CommandInfo<T> : CommandExtension {
            public new Command<T> Command { get; set; }
        }

        /// <summary>
        /// Every field defaults to null, so the switch's fallback arm yields an instance with no
        /// ExecuteAction, which CreateCommand treats as no command.
        /// </summary>
        readonly record struct CommandDescriptor(Action ExecuteAction = null, Func<bool> CanExecute = null, string ImageName = null, Func<HtmlEdit, object, bool> IsSelectedAction = null, Action<CommandState> StateInitializer = null);
        /// <summary>
        /// Carries an already-built Command&lt;T&gt; as a plain Command. A null Command from the
        /// fallback arm tells CreateCommandWithParameter to store nothing.
        /// </summary>
        readonly record struct CommandDescriptorWithParameter(Command Command = null, string ImageName = null, Func<HtmlEdit, object, bool> IsSelectedAction = null);
    }
}
