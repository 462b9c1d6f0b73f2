/*
 * Data holder for one study entry: its level, title, specialty, centre, start date and optional
 * end date and hours. Level, title and type each come with a description text, and the
 * one-argument constructor sets only Mensaje.
 */
using System;

namespace EvvoVan.Models
{
    public class Estudio
    {
        public int ID { get; set; }
        public int Empresa { get; set; }
        public int Codigo { get; set; }
        public string NivelEstudios { get; set; }
        public string NivelEstudiosDescripcion { get; set; }
        public string Titulo { get; set; }
        public string Especialidad { get; set; }
        public string Centro { get; set; }
        public DateTime FechaIni { get; set; }
        /// <summary>
        /// Nullable, like Horas, while FechaIni always holds a value.
        /// </summary>
        public DateTime? FechaFin { get; set; }
        public int? Horas { get; set; }
        public string Tipo { get; set; }
        public string TipoDescripcion { get; set; }
        public string TituloDescripcion { get; set; }
        public string Mensaje { get; set; }

        public Estudio() { }

        public Estudio(string mensaje)
        {
            this.Mensaje = mensaje;
        }
    }
}
