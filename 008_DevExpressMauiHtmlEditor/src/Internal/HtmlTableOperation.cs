namespace DevExpress.Maui.HtmlEditor.Internal {
    /// <summary>
    /// An edit of the table at the caret; the page gets it by name ("insertRowAbove").
    /// </summary>
    public enum HtmlTableOperation {
        InsertRowAbove,
        InsertRowBelow,
        InsertColumnLeft,
        InsertColumnRight,
        DeleteRow,
        DeleteColumn,
        DeleteTable
    }
}
