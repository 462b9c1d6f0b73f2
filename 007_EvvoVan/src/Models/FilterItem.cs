namespace EvvoVan.Models
{
    /// <summary>
    /// Both are null until set, and neither is derived from the other.
    /// </summary>
    public class FilterItem
    {
        public string DisplayText { get; set; } // Texto que aparece en la lista.
        public string Filter { get; set; }      // Texto que se usa en el filtrado.

        public FilterItem() { }
    }
}
