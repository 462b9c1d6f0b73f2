/*
 * Plain mutable data holder with no logic, mixing int, string and DateTime properties; each
 * property keeps its type's default until a caller assigns it.
 */
using System;

namespace EvvoVan.Models
{
    public class FirmaDocumentoPDF
    {
        public string Nombre { get; set; }

        public string Archivo { get; set; }

        public string Estado { get; set; }

        public string EstadoTexto { get; set; }

        public string Mensaje { get; set; }
        public int Empresa { get; set; }

        public int Centro { get; set; }

        public int Contrato { get; set; }

        public string Entidad { get; set; }

        /// <summary>
        /// Contador is a string here, while FirmaDocumentoEnvio holds an int of the same name, so
        /// copying between them needs a conversion.
        /// </summary>
        public string Contador { get; set; }


        public string RdEmpresa { get; set; }

        public string RdCentro { get; set; }

        public string RdContrato { get; set; }

        public string RdAccion { get; set; }

        public string RdIdDoc { get; set; }

        public string RdNumDoc { get; set; }


        /// <summary>
        /// An unset DateTime reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime FechaInicio { get; set; }

        public DateTime FechaFinReal { get; set; }


        public string Puesto { get; set; }

        public string CentroCliente { get; set; }

        public string Descripcion { get; set; }

        public string FechaVencRecMedico { get; set; }

        public string RdEntidad { get; set; }

        public string TipoEntidad { get; set; }

        public string RutaArchivo { get; set; }



    }
}
