namespace DevExpress.Maui.Core {
    /// <summary>
    /// The app names this class in a using static directive and calls no member of it.
    /// </summary>
    public static class FilteringController {
    }
}
