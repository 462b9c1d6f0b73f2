using Newtonsoft.Json;

namespace EvvoVan.Models
{
    /// <summary>
    /// Deserialized from JSON key "Tipo"; renaming the attribute would leave Codigo null.
    /// </summary>
    public class TipoDocumento
    {
        [JsonProperty("Tipo")]//Es para que sea compatible con lo que devuelve el SP de SQL
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public bool Reciente { get; set; }
        public string TipoDocumentoEnAPP { get; set; }
        /// <summary>
        /// NumDocumentos is a long count, 0 when absent.
        /// </summary>
        public long NumDocumentos { get; set; }
        public string Mensaje { get; set; }

        #region Constructores

        public TipoDocumento()
        {
        }

        public TipoDocumento(string mensaje)
        {
            Mensaje = mensaje;
        }

        #endregion

	}
}
