/*
 * Public string fields describing one document: ids, start and end dates as text, post and
 * description.
 */
namespace EvvoVan.Models {
    public class FirmaDocumentoVisualizado {
		public string BBDD;
		public string IDDoc;
		public string FechaInicio;
		public string FechaFin;
		public string Puesto;
		public string CentroCliente;
		public string Descripcion;
	}
}
