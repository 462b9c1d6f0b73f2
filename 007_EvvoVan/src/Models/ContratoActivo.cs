/*
 * Data holder for an active contract. It links a company, client and client centre to contract
 * codes, a start date and a real end date. FechaInicio is a non-nullable DateTime, while
 * FechaFinReal is nullable so a contract can have no real end date.
 */
using System;

namespace EvvoVan.Models
{
    public class ContratoActivo
    {
        public int Empresa { get; set; }
        public int CentroxContra { get; set; }
        public int Cliente { get; set; }
        public string NombreCliente { get; set; }
        public int CentroCliente { get; set; }
        public string NombreCentroCliente { get; set; }
        public int Contrato { get; set; }
        public int CodigoxContra { get; set; }
        public string TipoxContra { get; set; }
        public DateTime FechaInicio { get; set; }
        public DateTime? FechaFinReal { get; set; }
        /// <summary>
        /// No constructor derives this from FechaFinReal, so it stays false unless it is set
        /// separately, even when a real end date is passed.
        /// </summary>
        public bool HayFechaFinReal { get; set; }
        public bool UsaPartesPorConcepto { get; set; }
        public string Mensaje { get; set; }

        public ContratoActivo() { }

        public ContratoActivo(string mensaje)
        {
            this.Mensaje = mensaje;
        }

        /// <summary>
        /// Sets every property except HayFechaFinReal and Mensaje. For example, fechaFinReal = null
        /// leaves FechaFinReal null and HayFechaFinReal false.
        /// </summary>
        public ContratoActivo(int empresa, int centroxContra, int cliente, string nombreCliente, int centroCliente, string nombreCentroCliente, 
                              int contrato, int codigoxcontra, string tipoxcontra, DateTime fechaInicio, DateTime? fechaFinReal, bool usapartesporconcepto)
        {
            Empresa = empresa;
            CentroxContra = centroxContra;
            Cliente = cliente;
            NombreCliente = nombreCliente;
            CentroCliente = centroCliente;
            NombreCentroCliente = nombreCentroCliente;
            Contrato = contrato;
            CodigoxContra = codigoxcontra;
            TipoxContra = tipoxcontra;
            FechaInicio = fechaInicio;
            FechaFinReal = fechaFinReal;
            UsaPartesPorConcepto = usapartesporconcepto;
        }
    }
}
