/*
 * Data holder for IRPF data: name and NIF, family situation, spouse details, disability flags,
 * lists of descendants and ascendants, amounts, a housing flag and a disability certificate
 * Documento.
 */
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;

namespace EvvoVan.Models
{
    public class DatosIRPF
    {
        public string Nombre { get; set; }
        public string NIF { get; set; }
        public short FechaNacimiento { get; set; }      // Año
        public short SituacionFamiliar { get; set; }

        public short? TipoIDConyuge { get; set; }
        public string NIFConyuge { get; set; }
        public DateTime? FechaMovGeografica { get; set; }
        public bool Discapacidad33 { get; set; }
        public bool Discapacidad65 { get; set; }
        public bool MovilidadReducida { get; set; }
        public List<Descendiente> Descencientes { get; set; }
        public List<Ascendiente> Ascencientes { get; set; }
        public decimal PensionConyuge { get; set; }
        public decimal Anualidades { get; set; }
        public bool Vivienda { get; set; }
        public Documento CertificadoDiscapacidad { get; set; }
        /// <summary>
        /// True when the data can only be consulted (the page then hides its edit controls).
        /// </summary>
        public bool MostrarSoloLectura { get; set; }

        public string Mensaje { get; set; }


        /// <summary>
        /// This is the only constructor. It sets Mensaje and leaves both lists and
        /// CertificadoDiscapacidad null. The parameter has the same name as the property, so this.
        /// is needed to assign the property and not the parameter.
        /// </summary>
        public DatosIRPF(string Mensaje)
        {
            this.Mensaje = Mensaje;
        }
    }

}
