/*
 * Data holder for one work-experience entry: the employer, activity, ETT, contact, functions,
 * salary and leaving cause, plus sector, functional-area and position codes, each with a name.
 */
using System;

namespace EvvoVan.Models
{
    public class Experiencia
    {
        public int Empresa { get; set; }
        public int Codigo { get; set; }
        public int Id { get; set; }
        public DateTime FechaIni { get; set; }
        /// <summary>
        /// This is a string, unlike the DateTime FechaIni, so any parsing or formatting of the end
        /// date happens outside this class.
        /// </summary>
        public string FechaFin { get; set; }
        public string NombreEmpresa { get; set; }
        public string Actividad { get; set; }
        public string ETT { get; set; }
        public string Sector { get; set; }
        public string NombreSector { get; set; }
        public string AreaFun { get; set; }
        public string NombreAreaFun { get; set; }
        public string Puesto { get; set; }
        public string NombrePuesto { get; set; }
        public string ContactoRefe { get; set; }
        public string Funciones { get; set; }
        public string SalarAnual { get; set; }
        public string CausaBaja { get; set; }
        public string Mensaje { get; set; }

        public Experiencia() { }

        public Experiencia(string mensaje)
        {
            this.Mensaje = mensaje;
        }
    }
}
