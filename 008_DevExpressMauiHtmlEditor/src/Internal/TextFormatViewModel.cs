/*
 * Mirrors the attached editor's selected font size and text or background colour into bindable
 * properties, and writes the panel's choices back to the editor. refreshLocker keeps a colour
 * copied in from the editor from being sent back to it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.Maui.Core.Internal;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.HtmlEditor.Internal {
    /// <summary>
    /// Backs TextFormatView: the editor's commands, the selection's font size in pixels, and one
    /// colour that is the text colour or the background colour, as SelectedColorTarget says. Font
    /// size and colour follow the editor's selection and are written back to the editor's
    /// selected-text properties.
    /// </summary>
    public class TextFormatViewModel : HtmlEditViewModelBase {
        /// <summary>
        /// Pixel sizes; SetFontSizeCommand turns a chosen 14 into HtmlFontSize(14, Pixels).
        /// </summary>
        public static IList<int> FontSizes { get; } = new[] { 10, 12, 14, 16, 18, 20, 24 };
        /// <summary>
        /// Index 0 is the text colour, which the constructor picks as the starting target.
        /// </summary>
        public static IList<ColorTarget> ColorTargets { get; } = new[] {
            new ColorTarget(HtmlEditStringId.TextSettings_FontColor, false),
            new ColorTarget(HtmlEditStringId.TextSettings_BackgroundColor, true)
        };
        public static IList<Color> DefaultColors { get; } = new[] {
            Colors.Black, Colors.DimGray, Colors.Silver, Colors.White,
            Colors.Red, Colors.Orange, Colors.Gold, Colors.Green,
            Colors.Teal, Colors.Blue, Colors.Purple, Colors.DeepPink
        };

        /// <summary>
        /// Held while Refresh copies the editor's colour into Color, so ApplyColor skips the
        /// write-back.
        /// </summary>
        readonly Locker refreshLocker = new Locker();

        public TextFormatViewModel() {
            SetFontSizeCommand = new Command<int>(size => HtmlEdit.SelectedTextFontSize = new HtmlFontSize(size, HtmlSizeUnit.Pixels));
            // Setting the target runs Refresh, which returns at once while no editor is attached.
            SelectedColorTarget = ColorTargets[0];
        }

        public HtmlEditCommands Commands {
            get => GetValue<HtmlEditCommands>();
            private set => SetValue(value);
        }
        /// <summary>
        /// 0 when the selection's size is not a pixel size.
        /// </summary>
        public int FontSize {
            get => GetValue<int>();
            private set => SetValue(value);
        }
        public Command<int> SetFontSizeCommand { get; }
        public ColorTarget SelectedColorTarget {
            get => GetValue<ColorTarget>();
            // Switching target re-reads Color from the other editor property.
            set => SetValue(value, Refresh);
        }
        public Color Color {
            get => GetValue<Color>();
            set => SetValue(value, () => ApplyColor(value));
        }

        void ApplyColor(Color color) {
            // A locked refresh or a missing editor means there is nothing to write.
            if(refreshLocker.IsLocked || HtmlEdit == null)
                return;
            if(SelectedColorTarget.IsBackground)
                HtmlEdit.SelectedTextBackground = color;
            else
                HtmlEdit.SelectedTextForeground = color;
        }

        void Refresh() {
            var edit = HtmlEdit;
            if(edit == null)
                return;
            var size = edit.SelectedTextFontSize;
            // Only non-internal pixel sizes show: 13px gives 13, 12.5px gives 12 by the cast, and
            // 1.5em gives 0.
            FontSize = !size.IsInternal && size.Unit == HtmlSizeUnit.Pixels ? (int)size.Value : 0;
            refreshLocker.DoLockedAction(() => Color = SelectedColorTarget.IsBackground ? edit.SelectedTextBackground : edit.SelectedTextForeground);
        }

        /// <summary>
        /// Refresh comes after subscribing, so the panel starts from the editor's current
        /// selection.
        /// </summary>
        protected override void OnAttachHtmlEdit(HtmlEdit htmlEdit) {
            base.OnAttachHtmlEdit(htmlEdit);
            Commands = htmlEdit.Commands;
            htmlEdit.PropertyChanged += OnHtmlEditPropertyChanged;
            Refresh();
        }

        protected override void OnDetachHtmlEdit(HtmlEdit htmlEdit) {
            // Unsubscribing stops a detached editor's changes from refreshing this model.
            htmlEdit.PropertyChanged -= OnHtmlEditPropertyChanged;
            base.OnDetachHtmlEdit(htmlEdit);
        }

        void OnHtmlEditPropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Other editor property changes leave the panel unchanged.
            if(e.PropertyName is nameof(HtmlEdit.SelectedTextFontSize) or nameof(HtmlEdit.SelectedTextForeground) or nameof(HtmlEdit.SelectedTextBackground))
                Refresh();
        }

        /// <summary>
        /// A choice of the colour selector's target; DisplayName is its localized caption.
        /// </summary>
        public sealed class ColorTarget {
            internal ColorTarget(HtmlEditStringId nameId, bool isBackground) {
                NameId = nameId;
                IsBackground = isBackground;
            }
            HtmlEditStringId NameId { get; }
            public bool IsBackground { get; }
            /// <summary>
            /// Read on each access, so it follows the localizer's current strings.
            /// </summary>
            public string DisplayName => HtmlEditLocalizer.GetString(NameId);
        }
    }
}
