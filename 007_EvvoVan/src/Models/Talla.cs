/*
 * A string id and display name for one size.
 */
namespace EvvoVan.Models {
    public class Talla
    {
		#region Propiedades

		public string IdTalla { get; set; }
		public string NombreTalla { get; set; }

		#endregion Propiedades
    }
}
