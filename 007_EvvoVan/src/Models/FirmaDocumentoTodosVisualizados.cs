/*
 * Groups database, company, centre, contract, action, entity and document-type values and a
 * TraeDocumento flag as public fields rather than properties.
 */
using Newtonsoft.Json;

namespace EvvoVan.Models {
    public class FirmaDocumentoTodosVisualizados {
		public string BBDD;
		public int Empresa;
		public int Centro;
		public int Contrato;
		public string Accion;
		public int RdEmpresa;
		public int RdCentro;
		public string TipoEntidad;
		public string Entidad;
		public string Contador;
		public string TipoDocumento;
		public bool TraeDocumento;
	}
}
