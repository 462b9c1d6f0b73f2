namespace EvvoVan.Pages
{
    /// <summary>
    /// Tipo de actividad con el que se piden los contratos y se abre la selección de contrato
    /// (TIPO de CapturaSeleccionePage): 3 = partes.
    /// </summary>
    public static class CapturaSeleccioneon
    {
        public enum PageTypeActivity
        {
            Partes = 3
        }
    }
}
