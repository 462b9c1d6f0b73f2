/*
 * Holds a list of Concepto items and up to four entry and exit time pairs, plus a message. Each
 * time is a nullable TimeSpan, so an unused pair can stay null.
 */
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Controls.Internals;
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace EvvoVan.Models
{
    public class Discrepancia
    {
        public List<Concepto> Conceptos { get; set; }
        public TimeSpan? Entrada1 { get; set; }
        public TimeSpan? Salida1 { get; set; }
        public TimeSpan? Entrada2 { get; set; }
        public TimeSpan? Salida2 { get; set; }
        public TimeSpan? Entrada3 { get; set; }
        public TimeSpan? Salida3 { get; set; }
        public TimeSpan? Entrada4 { get; set; }
        public TimeSpan? Salida4 { get; set; }
        public string Mensaje { get; set; }

        /// <summary>
        /// Only this constructor creates an empty Conceptos list. The message-only constructor
        /// leaves Conceptos null, so readers must handle both cases.
        /// </summary>
        public Discrepancia()
        {
            Conceptos = new List<Concepto>();
        }

        public Discrepancia(string mensaje)
        {
            this.Mensaje = mensaje;
        }

        /// <summary>
        /// Assigns the list reference it is given, so later changes to that list show through
        /// Conceptos.
        /// </summary>
        public Discrepancia(List<Concepto> conceptos, TimeSpan? entrada1, TimeSpan? salida1, TimeSpan? entrada2, TimeSpan? salida2, TimeSpan? entrada3, TimeSpan? salida3, TimeSpan? entrada4, TimeSpan? salida4, string mensaje)
        {
            Conceptos = conceptos;
            Entrada1 = entrada1;
            Salida1 = salida1;
            Entrada2 = entrada2;
            Salida2 = salida2;
            Entrada3 = entrada3;
            Salida3 = salida3;
            Entrada4 = entrada4;
            Salida4 = salida4;
            Mensaje = mensaje;
        }
    }
}
