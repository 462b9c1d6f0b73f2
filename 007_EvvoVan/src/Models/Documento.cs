/*
 * Data holder describing a document: its name, file, bytes, category and type. It also holds
 * settlement fields such as month, year, amount, receipt and dates, and company, centre and worker
 * details. The non-nullable DateTime properties read as DateTime.MinValue when never set, while
 * ContratoLaboral is nullable.
 */
using Newtonsoft.Json;
using System;

namespace EvvoVan.Models
{
    public class Documento
    {
        public string Nombre { get; set; }
        public string Archivo { get; set; }
        public DateTime Fecha { get; set; }
        public string Categoria { get; set; }
        public string Tipo { get; set; }
        public string Descripcion { get; set; }
        public DateTime FechaLiquidacion { get; set; }
        public int Empresa { get; set; }
        public string NombreEmpresa { get; set; }
        public int Centro { get; set; }
        public string NombreCentro { get; set; }
        public DateTime FechaIngreso { get; set; }
        public decimal Importe { get; set; }
        public int NumRecibo { get; set; }
        public int? ContratoLaboral { get; set; }
        public string Trabajador { get; set; }
        public int MesLiquidacion { get; set; }
        /// <summary>
        /// Newtonsoft.Json reads and writes this property under the key AñoLiquidacion. Without the
        /// attribute the key would be AnyoLiquidacion, and an incoming AñoLiquidacion value would
        /// not match, leaving the year at 0.
        /// </summary>
        [JsonProperty("AñoLiquidacion")]        //  No quitar nunca esta línea, devuelve el valor de la propiedad AnyoLiquidacion 
        public int AnyoLiquidacion { get; set; }
        public int NumNomina { get; set; }
        public bool Pagado { get; set; }
        public bool IndCerrado { get; set; }
        public string TextoLiquidacion { get; set; }
        public DateTime FechaDesde { get; set; }
        public DateTime FechaHasta { get; set; }
        public string ImprimeLiquidacion { get; set; }       
        public TipoDocumento TipoDocumento { get; set; }
        public int TipoEntidad { get; set; }
        public string Entidad { get; set; }                     // Entidad
        public string NombreFichero { get; set; }               // Nombre fichero
        public int Contador { get; set; }                       // Contador fichero
        public Byte[] Bytes { get; set; }
        public string Mensaje { get; set; }

        public Documento() { }
    }
}
