/*
 * Describes one garment with its available sizes and the chosen size; Index converts between the
 * chosen Talla and its position in Tallas.
 */
using DevExpress.Data.Extensions;
using System.Collections.ObjectModel;

namespace EvvoVan.Models {
    public class Vestuario
    {
		#region Propiedades

		public string IdPrenda { get; set; }
		public string NombrePrenda { get; set; }

		public ObservableCollection<Talla> Tallas { get; set; }
        public Talla TallaSeleccionada { get; set; }
		/// <summary>
		/// Reading dereferences both Tallas and TallaSeleccionada and matches on IdTalla, not on
		/// reference. Writing takes Tallas[value], which throws for any value outside 0 to Count-1.
		/// </summary>
		public int Index {
            get => Tallas.FindIndex(talla => talla.IdTalla == TallaSeleccionada.IdTalla);
            set => TallaSeleccionada = Tallas[value];
        }

		#endregion Propiedades
    }

}
