/*
 * Holds one presence record for a contract: company, branch, client and client centre with their
 * names, period, contract start date, category and town. It also keeps viewed and validated marks
 * as strings, the document counter and type, the entity, a ready-to-validate flag, and the acting
 * user and IP.
 */
using System;

namespace EvvoVan.Models
{
    public class Presencia
    {
        public int Empresa { get; set; }
        public string NombreEmpresa { get; set; }
        public int Sucursal { get; set; }
        public string NombreSucursal { get; set; }
        public int Cliente { get; set; }
        public string NombreCliente { get; set; }
        public int CentroCliente { get; set; }
        public string NombreCentroCliente { get; set; }
        public string Periodo { get; set; }
        public int Contrato { get; set; }
        public DateTime FechaInicioContrato { get; set; }
        public string Categoria { get; set; }
        public string Poblacion { get; set; }
        public string Visualizado { get; set; }
        public string Validado { get; set; }
        public int Contador { get; set; }
        public string TipoDocumento { get; set; }
        /// <summary>
        /// TipoEntidad and Contador are int here, while the document signing request models carry
        /// them as strings, so moving values between those models needs an explicit conversion.
        /// </summary>
        public int TipoEntidad { get; set; }
        public string Entidad { get; set; }
        public bool PreparadoParaValidar { get; set; }
        public string IP { get; set; }
        public string Usuario { get; set; }
        public string Mensaje { get; set; }

        public Presencia()
        {
        }

        /// <summary>
        /// Sets only Mensaje; every other value stays at its default.
        /// </summary>
        public Presencia(string mensaje)
        {
            Mensaje = mensaje;
        }
    }
}
