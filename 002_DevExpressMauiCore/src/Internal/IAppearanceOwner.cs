namespace DevExpress.Maui.Core.Internal {
    /// <summary>
    /// A control whose look is described by appearance objects.
    /// </summary>
    public interface IAppearanceOwner {
        bool IsLoaded { get; }
        void OnAppearanceChanged(bool isThemeChanged);
    }

    /// <summary>
    /// An appearance object that serves one owner at a time.
    /// </summary>
    public interface IAppearanceElement {
        void Attach(IAppearanceOwner owner);
        void Detach();
    }
}
