/*
 * Enumerations the HTML editor shares: formatting values (heading, list, alignment, indent, size
 * unit, image type), the toolbar's open page, command identifiers and the identifiers of its
 * interface strings. None of the members has an explicit value, so each one equals its position
 * counted from 0, and the first member is the default of its type.
 */
namespace DevExpress.Maui.HtmlEditor {
    /// <summary>
    /// Heading styles travel to the page as their numbers: 0 is normal text, 1 to 3 the heading
    /// levels.
    /// </summary>
    public enum HtmlHeadingLevel {
        NormalText,
        /// <summary>
        /// Reordering or inserting members here changes the numbers the page receives for each
        /// heading.
        /// </summary>
        Heading1,
        Heading2,
        Heading3
    }

    public enum HtmlListType {
        /// <summary>
        /// None is 0, so an unset list type means no list.
        /// </summary>
        None,
        Bullet,
        Ordered
    }

    public enum HtmlTextHorizontalAlignment {
        /// <summary>
        /// Left is 0, so an unset alignment reads as left.
        /// </summary>
        Left,
        Center,
        Right,
        Justify
    }

    /// <summary>
    /// Indent levels 0 to 8; the page indents a paragraph by one step per level.
    /// </summary>
    public enum HtmlTextIndent {
        /// <summary>
        /// Each level's number is its count of indent steps: None is 0 steps, Level8 is 8.
        /// </summary>
        None,
        Level1,
        Level2,
        Level3,
        Level4,
        Level5,
        Level6,
        Level7,
        Level8
    }

    public enum HtmlSizeUnit {
        /// <summary>
        /// Points is 0, the default unit.
        /// </summary>
        Points,
        Pixels,
        Inches,
        Millimeters,
        Centimeters,
        Picas,
        Percent
    }

    public enum HtmlImageType {
        Png,
        Jpeg,
        Gif,
        Bmp,
        Svg,
        Webp
    }

    /// <summary>
    /// Which page the default toolbar shows; Hidden shows none.
    /// </summary>
    public enum ToolbarState {
        /// <summary>
        /// Hidden is 0, so a toolbar state left at its default shows no toolbar page.
        /// </summary>
        Hidden,
        Default,
        TextFormatViewOpened,
        InsertTableViewOpened,
        FontFamilyPickerOpened,
        EmbedImageViewOpened,
        FontColorPickedOpened,
        TextBackgroundColorPickerOpened,
        LineSpacingPickerOpened,
        HyperlinkSettingViewOpened,
        TablePickerOpened
    }

    /// <summary>
    /// The editor's commands. None marks a separator in a toolbar layout.
    /// </summary>
    public enum HtmlEditCommandIds {
        /// <summary>
        /// Being 0, None is also what an unset command id holds, which a layout reads as a
        /// separator.
        /// </summary>
        None,
        Undo,
        Redo,
        ToggleFontBold,
        ToggleFontItalic,
        ToggleFontUnderline,
        ToggleFontStrikethrough,
        SetHeadingLevel,
        ToggleLeftAlignment,
        ToggleCenterAlignment,
        ToggleRightAlignment,
        ToggleJustifyAlignment,
        ToggleBulletList,
        ToggleOrderedList,
        IncreaseIndent,
        DecreaseIndent,
        SetForegroundColor,
        SetBackgroundColor,
        IncreaseFontSize,
        DecreaseFontSize,
        SetLineHeight,
        HideKeyboard,
        InsertTable,
        InsertTableRowAbove,
        InsertTableRowBelow,
        InsertTableColumnLeft,
        InsertTableColumnRight,
        DeleteTableRow,
        DeleteTableColumn,
        DeleteTable,
        ResetToolbarState,
        ShowFontFamilySettings,
        ShowForegroundColorSettings,
        ShowBackgroundColorSettings,
        ShowEmbedHyperlinkSettings,
        ShowEmbedImageSettings,
        ShowTextSettings,
        ShowLineSpacingSettings
    }

    public enum HtmlEditStringId {
        InsertImage_Title,
        InsertImage_TakePhoto,
        InsertImage_UploadFromLibrary,
        SelectFontFamily,
        InsertHyperlink_Title,
        InsertHyperlink_LinkName,
        InsertHyperlink_LinkAddress,
        TextSettings_Title,
        TextSettings_FontSize,
        TextSettings_FontColor,
        TextSettings_BackgroundColor,
        InsertTable_Title,
        InsertTable_ApplyButton,
        InsertTable_Columns,
        InsertTable_Rows
    }
}
