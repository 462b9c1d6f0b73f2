/*
 * Builds an insert-table form and its view model. The form has a tappable size selector, a
 * vertical separator, and a column with minus/plus steppers for columns and rows above an apply
 * button. Every control binds by property name to the InsertTableViewModel found in
 * BindingContext, which the view never assigns itself. The view model keeps Rows and Columns,
 * refreshes the enabled state of all four stepper commands on each change, and sets the selector's
 * column limit from device orientation. Apply first closes the form through the editor's form
 * tracker and then inserts a table of the chosen size.
 */
using DevExpress.Maui.Core;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using System;

namespace DevExpress.Maui.HtmlEditor.Internal {
    public class InsertTableView : DXStackLayout, IHtmlEditForm {
        public InsertTableView() {
            CreateForm();
        }
        public string Title {
            get { return HtmlEditLocalizer.GetString(HtmlEditStringId.InsertTable_Title); }
        }
        /// <summary>
        /// A plain cast of BindingContext, so a context of another type throws. The nameof uses in
        /// CreateForm only take names from it at compile time, but ApplyCommand reads it at run
        /// time, so the view model has to be assigned before the host asks for that command.
        /// </summary>
        InsertTableViewModel ViewModel {
            get { return (InsertTableViewModel)BindingContext; }
        }
        /// <summary>
        /// An explicit interface member, so the apply command is reachable only through
        /// IHtmlEditForm and comes straight from the view model.
        /// </summary>
        System.Windows.Input.ICommand IHtmlEditForm.ApplyCommand {
            get { return ViewModel.ApplyCommand; }
        }
        void CreateForm() {
            Padding = new Thickness(16, 8);
            // The outer grid's columns are selector (auto, column 0), separator (auto, column 1)
            // and the stepper panel (star, column 2). The children below are added in the order
            // panel, separator, selector, so their column indexes, not their order, place them.
            Children.Add(new Grid {
                ColumnDefinitions = new ColumnDefinitionCollection { 
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) }
                },
                Children = {
                    { new Grid {
                        // Rows hold, in order: columns caption, columns stepper, separator, rows
                        // caption, rows stepper, a star spacer that pushes the apply button to the
                        // bottom, and the apply button.
                        RowDefinitions = new RowDefinitionCollection {
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                            new RowDefinition { Height = GridLength.Auto },
                        },
                        Children= {
                            { new Label {
                                Text = HtmlEditLocalizer.GetString(HtmlEditStringId.InsertTable_Columns),
                                FontSize = 12,
                            }.Bind(Label.TextColorProperty, nameof(ViewModel.TextColor)),  0, 0  },
                            { new Grid {
                                // Three-column stepper where the star-width middle column holds
                                // the count label centred between the fixed-size minus and plus
                                // buttons.
                                ColumnDefinitions = new ColumnDefinitionCollection {
                                    new ColumnDefinition { Width = GridLength.Auto },
                                    new ColumnDefinition { Width = GridLength.Star },
                                    new ColumnDefinition { Width = GridLength.Auto }
                                },
                                Children = {
                                    { new DXButton { 
                                         Icon = new FileImageSource { File = "dxre_minus.png" },
                                         ButtonType = DXButtonType.Outlined,
                                         Padding = 10,
                                         CornerRadius = 0
                                       }.Bind(DXButton.CommandProperty, nameof(ViewModel.DecreaseColumnsCommand)), 0, 0},
                                    { new Label { 
                                        // The label's Text is bound to the int Columns, so the
                                        // binding turns the number into text and the label updates
                                        // with each change.
                                        FontSize= 16,
                                        Margin= 2,
                                        VerticalOptions = LayoutOptions.Center,
                                        HorizontalOptions = LayoutOptions.Center }.Bind(Label.TextProperty, nameof(ViewModel.Columns))
                                                                                  .Bind(Label.TextColorProperty, nameof(ViewModel.CountTextColor)), 1, 0 },
                                    { new DXButton { 
                                         Icon = new FileImageSource { File = "dxre_plus.png" },
                                         ButtonType = DXButtonType.Outlined,
                                         Padding = 10,
                                         CornerRadius = 0
                                       }.Bind(DXButton.CommandProperty, nameof(ViewModel.IncreaseColumnsCommand)), 2, 0 }
                                }
                            }, 0, 1 },
                            { new DXSeparator {
                                Orientation = StackOrientation.Horizontal,
                                SideMargin = new Microsoft.Maui.Graphics.Size(16),
                            }, 0, 2 },
                            { new Label {
                                Text = HtmlEditLocalizer.GetString(HtmlEditStringId.InsertTable_Rows),
                                FontSize = 12,
                            }.Bind(Label.TextColorProperty, nameof(ViewModel.TextColor)), 0, 3 },
                            { new Grid {
                                ColumnDefinitions = new ColumnDefinitionCollection {
                                    new ColumnDefinition { Width = GridLength.Auto },
                                    new ColumnDefinition { Width = GridLength.Star },
                                    new ColumnDefinition { Width = GridLength.Auto }
                                },
                                Children = {
                                    { new DXButton {
                                        Icon =  new FileImageSource { File = "dxre_minus.png" },
                                        ButtonType = DXButtonType.Outlined,
                                        Padding = 10,
                                        CornerRadius = 0
                                    }.Bind(DXButton.CommandProperty, nameof(ViewModel.DecreaseRowsCommand)), 0, 0 },
                                    { new Label{
                                       FontSize= 16,
                                       Margin= 2,
                                       VerticalOptions = LayoutOptions.Center,
                                       HorizontalOptions = LayoutOptions.Center
                                     }.Bind(Label.TextProperty, nameof(ViewModel.Rows))
                                      .Bind(Label.TextColorProperty, nameof(ViewModel.CountTextColor)), 1, 0 },
                                    { new DXButton {
                                        Icon = new FileImageSource { File = "dxre_plus.png" },
                                        ButtonType = DXButtonType.Outlined,
                                        Padding = 10,
                                        CornerRadius = 0
                                    }.Bind(DXButton.CommandProperty, nameof(ViewModel.IncreaseRowsCommand)), 2, 0}
                                }
                            }, 0, 4 },
                            { new DXButton {
                                Content = HtmlEditLocalizer.GetString(HtmlEditStringId.InsertTable_ApplyButton),
                            }.Bind(DXButton.CommandProperty, nameof(ViewModel.ApplyCommand)), 0, 6}
                        }
                    }, 2, 0 },
                    { new DXSeparator {
                            Orientation = StackOrientation.Vertical,
                            SideMargin = new Microsoft.Maui.Graphics.Size(20, 14),
                        }, 1, 0},
                    { new TableSizeSelector {
                        // Rows are capped at 6 here, while the column cap follows
                        // ActualColumnCount. Rows and Columns are bound two-way, so tapping a cell
                        // writes the view model and stepper changes move the highlighted size.
                        MaxRowCount = 6
                    }.Bind(TableSizeSelector.MaxColumnCountProperty, nameof(ViewModel.ActualColumnCount))
                     .Bind(TableSizeSelector.SelectedRowCountProperty, nameof(ViewModel.Rows), BindingMode.TwoWay)
                     .Bind(TableSizeSelector.SelectedColumnCountProperty, nameof(ViewModel.Columns), BindingMode.TwoWay), 0, 0 }
                }
            });
        }
    }

    public class InsertTableViewModel : HtmlEditViewModelBase {
        /// <summary>
        /// The stepper upper limits. The lower limit of 1 is coded inline in the decrease commands.
        /// </summary>
        const int MaxRows = 10;
        const int MaxColumns = 10;
        public InsertTableViewModel() {
            // Rows and Columns are set before any command exists. That is why Refresh uses
            // null-conditional calls.
            Rows = 3;
            Columns = 3;
            // This value is the column limit used by UpdateActualColumnCount in portrait on a
            // non-tablet.
            MinimumColumnCount = ON.DisplaySize<int>(4, 4, 5, 5, 5);
            UpdateActualColumnCount();
            // On a tablet UpdateActualColumnCount always yields MaxColumns, so the orientation
            // handler is only registered when it can change the result.
            if(!ON.Tablet)
                ON.OrientationChanged(this, (x) => UpdateActualColumnCount());
            // The execute body checks the bound again, so a direct Execute call at 10 rows leaves
            // Rows at 10. The setter's Refresh already updates all four commands after any change.
            IncreaseRowsCommand = new Command(() => {
                if (Rows < MaxRows) Rows++;
                DecreaseRowsCommand.ChangeCanExecute();
                IncreaseColumnsCommand.ChangeCanExecute();
            }, () => Rows < MaxRows);
            DecreaseRowsCommand = new Command(() => {
                if (Rows > 1) Rows--;
                DecreaseRowsCommand.ChangeCanExecute();
                IncreaseColumnsCommand.ChangeCanExecute();
            }, () => Rows > 1);
            IncreaseColumnsCommand = new Command(() => {
                if (Columns < MaxColumns) Columns++;
                DecreaseColumnsCommand.ChangeCanExecute();
                IncreaseColumnsCommand.ChangeCanExecute();
            }, () => Columns < MaxColumns);
            DecreaseColumnsCommand = new Command(() => {
                if (Columns > 1) Columns--;
                DecreaseColumnsCommand.ChangeCanExecute();
                IncreaseColumnsCommand.ChangeCanExecute();
            }, () => Columns > 1);
            // The editor is read into a local before awaiting CloseAsync, so the table is inserted
            // into that same editor even if HtmlEdit changes during the close. With no form
            // tracker, the form is not closed and the insert still runs. With no editor, nothing
            // is inserted.
            ApplyCommand = new Command(async () => {
                HtmlEdit edit = HtmlEdit;
                if (HtmlEdit?.FormTracker != null) await HtmlEdit.FormTracker.CloseAsync(null);
                if (edit != null) await edit.InsertTableAsync(Rows, Columns);
            });
            // The colours are read from the current theme only once, here.
            TextColor = ThemeManager.Theme.Scheme.OnSurfaceVariant;
            CountTextColor = ThemeManager.Theme.Scheme.OnSurface;
        }
        /// <summary>
        /// Every write, including ones from the selector's two-way binding, stores the value and
        /// re-evaluates all four CanExecute predicates. The setter does not clamp, so values
        /// outside 1 to 10 written here are kept as given.
        /// </summary>
        public int Rows { get { return GetValue<int>(); } set { SetValue(value); Refresh(); } }
        public int Columns { get { return GetValue<int>(); } set { SetValue(value); Refresh(); } }
        /// <summary>
        /// Bound to the selector's MaxColumnCount and written only by UpdateActualColumnCount.
        /// </summary>
        public int ActualColumnCount { get { return GetValue<int>(); } set { SetValue(value); } }
        public Microsoft.Maui.Graphics.Color TextColor { get { return GetValue<Microsoft.Maui.Graphics.Color>(); } set { SetValue(value); } }
        public Microsoft.Maui.Graphics.Color CountTextColor { get { return GetValue<Microsoft.Maui.Graphics.Color>(); } set { SetValue(value); } }
        /// <summary>
        /// Fixed at construction, and it never changes with orientation.
        /// </summary>
        int MinimumColumnCount { get; }
        public Command IncreaseRowsCommand { get; }
        public Command DecreaseRowsCommand { get; }
        public Command IncreaseColumnsCommand { get; }
        public Command DecreaseColumnsCommand { get; }
        public Command ApplyCommand { get; }
        /// <summary>
        /// The calls are null-conditional because the constructor sets Rows and Columns before it
        /// creates the commands.
        /// </summary>
        void Refresh() {
            DecreaseRowsCommand?.ChangeCanExecute();
            IncreaseRowsCommand?.ChangeCanExecute();
            DecreaseColumnsCommand?.ChangeCanExecute();
            IncreaseColumnsCommand?.ChangeCanExecute();
        }
        void UpdateActualColumnCount() {
            // A phone in portrait gets MinimumColumnCount. For example, when ON.DisplaySize
            // returns 4, the selector offers 4 columns, and after a rotation to landscape it
            // offers 10.
            ActualColumnCount = (ON.Landscape || ON.Tablet) ? MaxColumns : MinimumColumnCount;
        }
    }
}
