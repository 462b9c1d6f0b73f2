namespace DevExpress.Maui.Core {
    /// <summary>
    /// Auto shows the icon only while there is something to act on, such as text to clear.
    /// </summary>
    public enum IconVisibility { Auto, Always, Never }

    /// <summary>
    /// How typed text is matched against item text; Default is the editor's own choice.
    /// </summary>
    public enum DataFilterCondition { Default, Contains, StartsWith }

    public enum Dock { Left, Top, Right, Bottom }

    /// <summary>
    /// Whether the ripple is drawn over the content or behind it.
    /// </summary>
    public enum RippleEffectPosition { Foreground, Background }
}
