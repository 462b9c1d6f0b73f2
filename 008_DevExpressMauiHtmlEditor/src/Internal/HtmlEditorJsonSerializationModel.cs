/*
 * Defines the JSON shapes exchanged with the editor script: command state, undo and redo
 * availability, image, hyperlink, range and text format data. JsonPropertyName fixes each wire
 * name. TextFormatInfo also records in ResetProperties which tracked properties were set to null,
 * because JsonDefaultOptions drops null values when writing.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Microsoft.Maui.Graphics;

namespace DevExpress.Maui.HtmlEditor.Internal {
    public class CommandState {
        [JsonPropertyName("enabled")]
        public bool? Enabled { get; set; }

        [JsonPropertyName("visible")]
        public bool? Visible { get; set; }

        [JsonPropertyName("value")]
        public object Value { get; set; }

        /// <summary>
        /// Reads Value as a flag. Null is false, and text that parses as a bool gives that result.
        /// Any other text is true unless it is exactly "0". So 1 gives true, "0" gives false,
        /// "False" gives false and "abc" gives true.
        /// </summary>
        public bool BooleanValue {
            get {
                if (Value == null) return false;
                string s = Value.ToString();
                if (bool.TryParse(s, out var result)) return result;
                return s != "0";
            }
        }

        /// <summary>
        /// True for non-string reference-type values; for these, Equals compares BooleanValue
        /// instead of the objects themselves.
        /// </summary>
        bool CustomTypeValue {
            get {
                return Value != null && Value.GetType().IsClass && !(Value is string);
            }
        }

        /// <summary>
        /// Copies all three members when the incoming state differs and returns true. A null or
        /// equal state leaves this instance unchanged and returns false.
        /// </summary>
        public bool Apply(CommandState state) {
            if (state == null || Equals(state)) return false;
            Enabled = state.Enabled;
            Value = state.Value;
            Visible = state.Visible;
            return true;
        }
        public bool Equals(CommandState state) {
            if (state == null) return false;

            // Which Value comparison applies is decided by this instance's Value alone.
            return Enabled == state.Enabled
                && Visible == state.Visible
                && (CustomTypeValue ? BooleanValue == state.BooleanValue : object.Equals(Value, state.Value));
        }
        public override bool Equals(object obj) {
            return Equals(obj as CommandState);
        }
        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }

    public class HistoryStateInfo {
        [JsonPropertyName("canUndo")]
        public bool CanUndo { get; set; }

        [JsonPropertyName("canRedo")]
        public bool CanRedo { get; set; }
    }

    public class HtmlImageInfo {
        [JsonPropertyName("src")]
        public string ImageString { get; set; }

        [JsonPropertyName("width")]
        public string Width { get; set; }

        [JsonPropertyName("height")]
        public string Height { get; set; }
    }

    /// <summary>
    /// With the default options this type is written by JsonHyperlinkInfoConverter, and reading it
    /// always yields null.
    /// </summary>
    public class HyperlinkInfo {
        [JsonPropertyName("text")]
        public string Text { get; set; }

        [JsonPropertyName("url")]
        public string Url { get; set; }
    }

    /// <summary>
    /// Index and Length are sent to the script as they are; its "index" and "length" errors come
    /// back as ArgumentOutOfRangeException through CheckJSException.
    /// </summary>
    public class RangeInfo {
        [JsonPropertyName("index")]
        public int Index { get; set; }

        [JsonPropertyName("length")]
        public int Length { get; set; }
    }

    public class TextFormatInfo {
        const string ColorJSName = "color";
        const string BackgroundJSName = "background";
        const string HeadingStyleJSName = "header";
        const string FontFamilyJSName = "font";
        const string FontSizeJSName = "size";
        const string ListTypeJSName = "list";
        const string LineHeightJSName = "lineheight";
        const string HyperlinkJSName = "link";
        const string IsBoldJSName = "bold";
        const string IsItalicJSName = "italic";
        const string IsUnderlineJSName = "underline";
        const string IsStrikeoutJSName = "strike";
        const string TextHorizontalAlignmentJSName = "align";
        const string HyperlinkTextJSName = "linkText";
        const string HyperlinkRangeJSName = "linkRange";
        const string IsTableJSName = "isTable";
        const string ResetPropertiesJSName = "resetProperties";

        /// <summary>
        /// These helpers convert between the heading enum and the int kept in HeadingStyle by a
        /// plain cast; null stays null in both directions.
        /// </summary>
        internal static int? FromHeadingStyleEnum(HtmlHeadingLevel? newValue) {
            if(!newValue.HasValue)
                return null;

            return (int)newValue.Value;
        }

        internal static HtmlHeadingLevel? ToHeadingStyleEnum(int? newValue) {
            if(!newValue.HasValue)
                return null;

            return (HtmlHeadingLevel)newValue.Value;
        }

        /// <summary>
        /// Holds the JSON names of tracked properties last set to null. For example, FontSize =
        /// null adds "size", and a later FontSize = "14px" removes it. Only setters that call
        /// EnsureReset are tracked, so IsBold, Indent, TextHorizontalAlignment and the other
        /// auto-properties never add entries.
        /// </summary>
        [JsonPropertyName(ResetPropertiesJSName)]
        public HashSet<string> ResetProperties { get; set; } = new HashSet<string>();

        public TextFormatInfo(bool forceSerializeNulls) {
            ForceSerializeNulls = forceSerializeNulls;
        }

        public TextFormatInfo() : this(false) { }

        internal bool ForceSerializeNulls { get; }

        [JsonPropertyName(IsBoldJSName)]
        public bool? IsBold { get; set; }

        [JsonPropertyName(IsItalicJSName)]
        public bool? IsItalic { get; set; }

        [JsonPropertyName(IsUnderlineJSName)]
        public bool? IsUnderline { get; set; }

        [JsonPropertyName(IsStrikeoutJSName)]
        public bool? IsStrikeout { get; set; }


        Color color;
        [JsonPropertyName(ColorJSName)]
        public Color Color {
            get { return color; }
            set { 
                EnsureReset(ColorJSName, value);
                color = value;
            }
        }

        Color backgroundColor;
        [JsonPropertyName(BackgroundJSName)]
        public Color BackgroundColor {
            get { return backgroundColor; }
            set {
                EnsureReset(BackgroundJSName, value);
                backgroundColor = value;
            }
        }

        [JsonPropertyName(TextHorizontalAlignmentJSName)]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public HtmlTextHorizontalAlignment? TextHorizontalAlignment { get; set; }

        int? headingStyle;
        [JsonPropertyName(HeadingStyleJSName)]
        public int? HeadingStyle {
            get { return headingStyle; }
            set {
                EnsureReset(HeadingStyleJSName, value);
                headingStyle = value;
            }
        }

        string fontFamilyName;
        [JsonPropertyName(FontFamilyJSName)]
        public string FontFamily {
            get { return fontFamilyName; }
            set {
                EnsureReset(FontFamilyJSName, value);
                fontFamilyName = value;
            }
        }

        string fontSize;
        [JsonPropertyName(FontSizeJSName)]
        public string FontSize {
            get { return fontSize; }
            set {
                EnsureReset(FontSizeJSName, value);
                fontSize = value;
            }
        }

        /// <summary>
        /// Tracked for reset and also never written when null, so a cleared list type appears only
        /// as "list" in ResetProperties.
        /// </summary>
        HtmlListType? listType;
        [JsonPropertyName(ListTypeJSName)]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public HtmlListType? ListType {
            get { return listType; }
            set {
                EnsureReset(ListTypeJSName, value);
                listType = value;
            }
        }

        [JsonPropertyName("indent")]
        public int? Indent { get; set; }

        string lineHeight;
        [JsonPropertyName(LineHeightJSName)]
        public string LineHeight {
            get { return lineHeight; }
            set {
                EnsureReset(LineHeightJSName, value);
                lineHeight = value;
            }
        }

        string hyperlink;
        [JsonPropertyName(HyperlinkJSName)]
        public string Hyperlink {
            get { return hyperlink; }
            set {
                EnsureReset(HyperlinkJSName, value);
                hyperlink = value;
            }
        }

        [JsonPropertyName(HyperlinkTextJSName)]
        public string HyperlinkText { get; set; }

        [JsonPropertyName(HyperlinkRangeJSName)]
        public RangeInfo HyperlinkRange { get; set; }

        [JsonPropertyName(IsTableJSName)]
        public bool? IsTable { get; set; }

        /// <summary>
        /// Setters also run during deserialization, so a JSON null for a tracked property adds its
        /// name here. If ResetProperties itself has been set to null, tracking is silently skipped.
        /// </summary>
        void EnsureReset<T>(string name, T value) {
            if(value == null)
                ResetProperties?.Add(name);
            else
                ResetProperties?.Remove(name);
        }
    }
}
