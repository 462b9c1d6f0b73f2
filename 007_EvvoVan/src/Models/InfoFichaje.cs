/*
 * Gathers in one object a blocked flag, the server time, reference coordinates with a distance in
 * metres, the last-record text, a list of incidences and a geolocation notice. The long
 * constructor sets every property except Mensaje, and the message constructor sets only Mensaje.
 */
using System;
using System.Collections.Generic;

namespace EvvoVan.Models {
    public class InfoFichaje {
        public bool Bloqueado { get; set; }
		public DateTime FechaServidor { get; set; }
        public Geolocalizacion Coordenadas { get; set; }
        public int Metros { get; set; }
        public string InfoUltimoRegistro { get; set; }
        public List<Incidencia> Incidencias { get; set; }
        public string AvisoGeolocalizacion { get; set; }
        public string Mensaje { get; set; }

        #region Constructores
        
        public InfoFichaje() {
        }

        public InfoFichaje(string mensaje) {
            Mensaje = mensaje;
        }

        public InfoFichaje(bool bloqueado, DateTime fechaServidor, Geolocalizacion coordenadas, int metros, string infoUltimoRegistro, List<Incidencia> incidencias, string avisoGeolocalizacion) {
            Bloqueado = bloqueado;
            FechaServidor = fechaServidor;
            Coordenadas = coordenadas;
            Metros = metros;
            InfoUltimoRegistro = infoUltimoRegistro;
            // The caller's list reference is stored, not a copy, so later changes to that list
            // show through Incidencias.
            Incidencias = incidencias;
            AvisoGeolocalizacion = avisoGeolocalizacion;
        }

        #endregion
    }
}
