/*
 * Groups one day's clock records for a company, centre, client and client centre: the date,
 * optional first and last times, the list of Marcaje entries and a flag for showing them.
 */
using System;
using System.Collections.Generic;

namespace EvvoVan.Models {
    public class MarcajeFecha {
        public int Empresa { get; set; }
        public int Centro { get; set; }
        public int Cliente { get; set; }
        public int CentroCliente { get; set; }
        public DateTime Fecha { get; set; }
        public TimeSpan? PrimeraHora { get; set; }
        public TimeSpan? UltimaHora { get; set; }
        public List<Marcaje> Marcajes { get; set; }
        public bool MuestraMarcajes { get; set; }
        public string Mensaje { get; set; }

		#region Constructores
		
        public MarcajeFecha(){
        }

        public MarcajeFecha(string mensaje){
            Mensaje = mensaje;
        }

        
        /// <summary>
        /// Sets only the five identifying values. PrimeraHora and UltimaHora stay null, Marcajes
        /// stays null and MuestraMarcajes stays false until they are assigned.
        /// </summary>
        public MarcajeFecha(int empresa, int centro, int cliente, int centroCliente, DateTime fecha){
            Empresa = empresa;
            Centro = centro;
            Cliente = cliente;
            CentroCliente = centroCliente;
            Fecha = fecha;
        }

        #endregion
    }
}
