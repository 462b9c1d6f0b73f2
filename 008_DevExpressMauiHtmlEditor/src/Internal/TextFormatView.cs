/*
 * Builds, in code, a text-formatting panel for the HTML editor: a toolbar of alignment, heading
 * and list toggles, a row of font-size toggles, chips that choose a color target, and a color
 * selector. Every control binds relative to the inherited BindingContext. Commands come from
 * "Commands.*", the toggle states from "HtmlEdit.*", and the font size, color target and color
 * from top-level properties. The view only reflects and invokes those members and keeps no editing
 * state of its own. As an IHtmlEditForm it provides a localized title and no apply command.
 */
using Microsoft.Maui.Controls;
using DevExpress.Maui.Controls;
using Microsoft.Maui.Layouts;
using Microsoft.Maui;
using DevExpress.Maui.Core;
using Microsoft.Maui.Graphics;
using System.Windows.Input;
using Microsoft.Maui.Controls.Shapes;
using System.Collections.Generic;
using DevExpress.Maui.Editors;

namespace DevExpress.Maui.HtmlEditor.Internal {
    /// <summary>
    /// Children stack vertically in the order CreateForm adds them.
    /// </summary>
    public class TextFormatView : DXStackLayout, IHtmlEditForm {
        /// <summary>
        /// A single converter instance is shared by every enum toggle binding made in
        /// BindEnumState.
        /// </summary>
        EnumToBoolConverter EnumToBoolConverter { get; } = new EnumToBoolConverter();
        IntToBoolConverter IntToBoolConverterInstance { get; } = new IntToBoolConverter();
        /// <summary>
        /// Collects the two toolbars that CreateForm creates.
        /// </summary>
        List<DXToolbar> ViewToolbars { get; } = new();

        /// <summary>
        /// The whole control tree and its bindings are created here, and they resolve once a
        /// BindingContext arrives.
        /// </summary>
        public TextFormatView() {
            CreateForm();
        }

        public string Title {
            get { return HtmlEditLocalizer.GetString(HtmlEditStringId.TextSettings_Title); }
        }


        ICommand IHtmlEditForm.ApplyCommand {
            // The form returns no apply command; each button invokes its own bound command
            // instead.
            get { return null; }
        }

        void CreateForm() {
            Padding = new Thickness(16, 8, 16, 0);
            var toolbar1 = new DXToolbar();
            ViewToolbars.Add(toolbar1);

            // The three alignment toggles bind to the same property, each with its own enum value
            // as converter parameter, so each button's checked state follows
            // SelectedTextHorizontalAlignment.
            var toggleLeft = CreateToggleButton("dxre_align_left.png");
            BindCommandToCommands(toggleLeft, "ToggleLeftAlignment");
            BindEnumState(toggleLeft, "SelectedTextHorizontalAlignment", HtmlTextHorizontalAlignment.Left);
            toolbar1.Items.Add(toggleLeft);

            var toggleCenter = CreateToggleButton("dxre_align_center.png");
            BindCommandToCommands(toggleCenter, "ToggleCenterAlignment");
            BindEnumState(toggleCenter, "SelectedTextHorizontalAlignment", HtmlTextHorizontalAlignment.Center);
            toolbar1.Items.Add(toggleCenter);

            var toggleRight = CreateToggleButton("dxre_align_right.png");
            BindCommandToCommands(toggleRight, "ToggleRightAlignment");
            BindEnumState(toggleRight, "SelectedTextHorizontalAlignment", HtmlTextHorizontalAlignment.Right);
            toolbar1.Items.Add(toggleRight);

            toolbar1.Items.Add(new ToolbarSeparator());

            var toggleH1 = CreateToggleButton("dxre_h1.png");
            // All three heading buttons share the SetHeadingLevel command, so the level travels as
            // CommandParameter.
            toggleH1.CommandParameter = HtmlHeadingLevel.Heading1;
            BindCommandToCommands(toggleH1, "SetHeadingLevel");
            BindEnumState(toggleH1, "SelectedTextHeadingLevel", HtmlHeadingLevel.Heading1);
            toolbar1.Items.Add(toggleH1);

            var toggleH2 = CreateToggleButton("dxre_h2.png");
            toggleH2.CommandParameter = HtmlHeadingLevel.Heading2;
            BindCommandToCommands(toggleH2, "SetHeadingLevel");
            BindEnumState(toggleH2, "SelectedTextHeadingLevel", HtmlHeadingLevel.Heading2);
            toolbar1.Items.Add(toggleH2);

            var toggleH3 = CreateToggleButton("dxre_h3.png");
            toggleH3.CommandParameter = HtmlHeadingLevel.Heading3;
            BindCommandToCommands(toggleH3, "SetHeadingLevel");
            BindEnumState(toggleH3, "SelectedTextHeadingLevel", HtmlHeadingLevel.Heading3);
            toolbar1.Items.Add(toggleH3);

            toolbar1.Items.Add(new ToolbarSeparator());

            // The list toggles work the same way against SelectedTextListType.
            var toggleBulletList = CreateToggleButton("dxre_bullet_list.png");
            BindCommandToCommands(toggleBulletList, "ToggleBulletList");
            BindEnumState(toggleBulletList, "SelectedTextListType", HtmlListType.Bullet);
            toolbar1.Items.Add(toggleBulletList);

            var toggleOrderedList = CreateToggleButton("dxre_num_list.png");
            BindCommandToCommands(toggleOrderedList, "ToggleOrderedList");
            BindEnumState(toggleOrderedList, "SelectedTextListType", HtmlListType.Ordered);
            toolbar1.Items.Add(toggleOrderedList);

            // Add order sets the on-screen order: formatting toolbar, separator, font-size label,
            // sizes, separator, color target chips, colors.
            Children.Add(toolbar1);

            Children.Add(new DXSeparator {  Orientation = StackOrientation.Horizontal });

            Children.Add(new Label {
                Text = HtmlEditLocalizer.GetString(HtmlEditStringId.TextSettings_FontSize),
                FontSize = 12,
                TextColor = ThemeManager.Theme.Scheme.OnSurfaceVariant,
                Margin = new Thickness(0, 2, 0, 6)
            });

            var toolbarTextSize = new DXToolbar();
            ViewToolbars.Add(toolbarTextSize);
            // Each FontSizes element is cast to int by the foreach. Its value serves as button
            // text, command parameter and converter parameter.
            foreach(int size in TextFormatViewModel.FontSizes) {
                var toggleButton = new ToolbarToggleButton {
                    Content = size.ToString(),
                    CommandParameter = size
                };
                BindCommand(toggleButton, "SetFontSizeCommand");
                // The binding reads "FontSize" on the context itself, not under HtmlEdit.
                // IntToBoolConverter unboxes it as int, so a FontSize of 14 checks only the "14"
                // button.
                toggleButton.SetBinding(ToolbarToggleButton.IsCheckedProperty, new Binding("FontSize", BindingMode.OneWay, IntToBoolConverterInstance, size));
                toolbarTextSize.Items.Add(toggleButton);
            }

            Children.Add(toolbarTextSize);
            Children.Add(new DXSeparator { Orientation = StackOrientation.Horizontal });

            // Chips list ColorTargets and show each item's DisplayName.
            var colorTargetSelector = new ChoiceChipGroup {
                ItemsSource = TextFormatViewModel.ColorTargets,
                DisplayMember = "DisplayName",
                Margin = new Thickness(0, 0),
                Padding = new Thickness(0, 16, 0, 16),
                ChipFontSize = 14
            };
            // The selected chip is bound to SelectedColorTarget on the context.
            colorTargetSelector.SetBinding(ChoiceChipGroup.SelectedItemProperty, new Binding("SelectedColorTarget"));
            Children.Add(colorTargetSelector);

            var colorSelector = new DXColorSelector { Margin = new Thickness(0, 0, 0, 16) };
            // The selector's current color binds to "Color" on the context, and the palette comes
            // from DefaultColors.
            colorSelector.SetBinding(DXColorSelector.SelectedColorProperty, new Binding("Color"));
            colorSelector.ItemsSource = TextFormatViewModel.DefaultColors;
            Children.Add(colorSelector);
        }

        /// <summary>
        /// Creates an icon-only toggle whose image is loaded by file name.
        /// </summary>
        ToolbarToggleButton CreateToggleButton(string imageName) {
            return new ToolbarToggleButton {
                Icon = new FileImageSource { File = imageName }
            };
        }

        void BindCommandToCommands(ToolbarButton button, string commandName) {
            // The path is prefixed, e.g. "ToggleLeftAlignment" becomes
            // "Commands.ToggleLeftAlignment", and the binding is one-way.
            button.SetBinding(ToolbarButton.CommandProperty, new Binding("Commands." + commandName, BindingMode.OneWay));
        }

        void BindCommand(ToolbarButton button, string commandName) {
            // Binds straight to a context property, e.g. "SetFontSizeCommand", with no "Commands."
            // prefix.
            button.SetBinding(ToolbarButton.CommandProperty, new Binding(commandName));
        }

        void BindEnumState(ToolbarToggleButton button, string propertyName, object checkedState) {
            // The path becomes "HtmlEdit." plus the property, and checkedState is the converter
            // parameter. BindingMode.Default leaves the direction to IsChecked's own default.
            button.SetBinding(ToolbarToggleButton.IsCheckedProperty, new Binding("HtmlEdit." + propertyName, BindingMode.Default, EnumToBoolConverter, checkedState));
        }

        /// <summary>
        /// Both parameter and value must be boxed ints, otherwise unboxing throws
        /// InvalidCastException. ConvertBack returns null instead of a value.
        /// </summary>
        class IntToBoolConverter : IValueConverter {
            object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
                int param = (int)parameter;
                int val = (int)value;
                return object.Equals(param, val);
            }

            object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
                return null;
            }
        }

        /// <summary>
        /// Compares two Colors with object.Equals. ConvertBack throws, so only one-way use works.
        /// </summary>
        class ColorToBoolConverter : IValueConverter {
            object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
                Color param = (Color)parameter;
                Color val = (Color)value;
                return object.Equals(param, val);
            }

            object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
                throw new NotSupportedException();
            }
        }
    }
}
