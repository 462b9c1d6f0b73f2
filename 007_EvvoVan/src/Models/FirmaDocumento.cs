/*
 * Observable record for a document to be signed. It holds company, centre, client, contract and
 * worker keys, several dates, texts for type, state and description, and flags for
 * pending-signature notices. No constructor is declared, so only the implicit parameterless one
 * exists.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;

namespace EvvoVan.Models
{
    public partial class FirmaDocumento : ObservableObject
    {
        /// <summary>
        /// This is the only observable field. The generator makes a Seleccionado property that
        /// raises change notifications when the selection is toggled, while every other member is a
        /// plain auto-property that raises none.
        /// </summary>
        [ObservableProperty]
        public bool seleccionado;

        public int Empresa { get; set; }
        public int Centro { get; set; }
        public int Cliente { get; set; }
        public int CentroCliente { get; set; }
        public int Contrato { get; set; }
        public int Trabajador { get; set; }
        public int CPD { get; set; }
        public int NumImagen { get; set; }
        public int NumPro { get; set; }
        public string RdEmpresa { get; set; }
        public string RdCentro { get; set; }
        public string Accion { get; set; }
        public string Entidad { get; set; }
        public string Contador { get; set; }
        /// <summary>
        /// These dates are non-nullable DateTime values and read as DateTime.MinValue when not set,
        /// whereas FechaVenciRecMedico and FechaEnvioFirmado are strings.
        /// </summary>
        public DateTime FechaInicio { get; set; }
        public DateTime FechaProInicio { get; set; }
        public DateTime FechaFinPrevista { get; set; }
        public DateTime FechaFinObligatoria { get; set; }
        public DateTime FechaFinReal { get; set; }
        public DateTime FechaProFinal { get; set; }
        public string Tipo { get; set; }
        public string TipoFirma { get; set; }
        public string TipoDocumento { get; set; }
        public string TipoEntidad { get; set; }
        public string NombreCentro { get; set; }
        public string NombreCompletoTrabajador { get; set; }
        public string TxtSupuesto { get; set; }
        public string Puesto { get; set; }
        public string EstadoFirmaElect { get; set; }
        public string Estado { get; set; }
        public string Validado { get; set; }
        public string DescripcionCurso { get; set; }
        public string Descripcion { get; set; }
        public string FechaVenciRecMedico { get; set; }
        public bool TieneFirmaAvanzada { get; set; }
        public string IdDoc { get; set; }
        public bool MostrarAvisoDocsPendFirma { get; set; }
        public bool MostrarAvisoPreventorPendFirma { get; set; }
        public bool SoloUnEnvioPendFirma { get; set; }
        public bool EnvioFirmado { get; set; }
        public string FechaEnvioFirmado { get; set; }
        public string Mensaje { get; set; }
    }
}
