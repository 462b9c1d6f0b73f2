/*
 * Plain mutable data holder with no logic or validation, grouping integer identifiers, string
 * fields and a list of FirmaDocumentoRel items; each property stays 0 or null until a caller sets
 * it.
 */
using System.Collections.Generic;

namespace EvvoVan.Models
{
    public class FirmaDocumentoEnvio
    {

        public int EmpresaAcciones { get; set; }

        public int CentroAcciones { get; set; }

        public int EmpresaTrabajador { get; set; }

        public int CentroDocAnexado { get; set; }

        public int Contrato { get; set; }

        public int Contador { get; set; }


        public string Accion { get; set; }

        public string TipoEntidad { get; set; }

        public string Entidad { get; set; }

        public string TipoDocumento { get; set; }

        public string PINFirma { get; set; }

        public string PwdCertificadoPFX { get; set; }


        public int Candidato { get; set; }

        public int Trabajador { get; set; }


        public string Puesto { get; set; }


        /// <summary>
        /// Dates are kept as strings, so no format is checked or parsed here.
        /// </summary>
        public string FechaInicio { get; set; }

        public string FechaFin { get; set; }

        public string Usuario { get; set; }

        public string IP { get; set; }
        /// <summary>
        /// Starts as null, not an empty list, so readers must check it before iterating.
        /// </summary>
        public List<FirmaDocumentoRel> ListFirmaDocsRel { get; set; }
    }
}
