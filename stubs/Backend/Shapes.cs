// Backend stand-in: plain JSON shapes of the app models that need MAUI to compile (same names and JSON members, data only).
using Newtonsoft.Json;

namespace EvvoVan.Models
{
	public class Calendario
	{
		public int Id { get; set; }
		public DateTime StartTime { get; set; }
		public DateTime EndTime { get; set; }
		public string Subject { get; set; }
		public int LabelId { get; set; }
		public string Location { get; set; }
		public string Description { get; set; }
		public bool HayPresencias { get; set; }
		public string TipoDia { get; set; }
		public string TipoSuspensionInactividad { get; set; }
		public string Observaciones { get; set; }
		public string Mensaje { get; set; }
	}

	public class Concepto
	{
		public string Columna { get; set; }
		public int Codigo { get; set; }
		public string Nombre { get; set; }
		public double Cantidad { get; set; }
		public bool OmiteEnPartes { get; set; }
		public string Mensaje { get; set; }
	}

	public class ConceptoLineaProduccion
	{
		public int Linea { get; set; }
		public string DescripcionServicio { get; set; }
		public string Observaciones { get; set; }
		public Concepto Concepto { get; set; }
		public string Mensaje { get; set; }
	}

	public class Discrepancia
	{
		public List<Concepto> Conceptos { get; set; } = new();
		public TimeSpan? Entrada1 { get; set; }
		public TimeSpan? Salida1 { get; set; }
		public TimeSpan? Entrada2 { get; set; }
		public TimeSpan? Salida2 { get; set; }
		public TimeSpan? Entrada3 { get; set; }
		public TimeSpan? Salida3 { get; set; }
		public TimeSpan? Entrada4 { get; set; }
		public TimeSpan? Salida4 { get; set; }
		public string Mensaje { get; set; }
	}


	public class FirmaDocumentoRel
	{
		public string Tipo { get; set; }
		public string NombreTipo { get; set; }
		public string IdDoc { get; set; }
		public int NumDoc { get; set; }
		public string Descripcion { get; set; }
		public DateTime FechaVisualizado { get; set; }
		public string Estado { get; set; }
		public string EstadoPersonalizado { get; set; }
		public DateTime FechaEstado { get; set; }
		public string Observaciones { get; set; }
		public string Mensaje { get; set; }
		public bool PinEnviadoUltimos30Minutos { get; set; }
		public string MensajeDocumentosFirmados { get; set; }
	}

	public class FirmaDocumentoAcepRec
	{
		public string BBDD;
		public int Empresa;
		public int Centro;
		public int Contrato;
		public string Accion;
		public string IdDoc;
		public string NumDoc;
		public string Contador;
		public string Entidad;
		public string TipoEntidad;
		public string OpcionSeleccionada;
		public string MotivoSeleccionado;
		public string Usuario;
		public string IP;
		public string FechaVencRecMedico;
		public int CodigoCandidato;
		public int CodigoTrabajador;
		public string RutaArchivo;
	}

	public class Vestuario
	{
		public string IdPrenda { get; set; }
		public string NombrePrenda { get; set; }
		public List<Talla> Tallas { get; set; }
		public Talla TallaSeleccionada { get; set; }
	}

	public class Descendiente
	{
		public short Numero { get; set; }
		public short? FechaNacimiento { get; set; }
		public short? FechaAcogida { get; set; }
		public short Discapacidad { get; set; }
		public bool MovilidadReducida { get; set; }
		public bool Computo { get; set; }
		public string Mensaje { get; set; }
	}


	public class DatosIRPF
	{
		public string Nombre { get; set; }
		public string NIF { get; set; }
		public short FechaNacimiento { get; set; }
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
		public string Mensaje { get; set; }
	}

}

namespace EvvoVan.Models.CustomModels
{
	// The app names this class but its file is missing; these are the members its callers use.
	public class SMS
	{
		public string BBDD { get; set; }
		public int Empresa { get; set; }
		public long Codigo { get; set; }
		public long CodigoConversacion { get; set; }
		public long CodigoMultiple { get; set; }
		public string Emisor { get; set; }
		public string Estado { get; set; }
		public DateTime Fecha { get; set; }
		public DateTime FechaEstado { get; set; }
		public string NumPendientes { get; set; }
		public string Texto { get; set; }
		public string TextoExtendido { get; set; }
		public string Titulo { get; set; }
		public int Centro { get; set; }
		public int Cliente { get; set; }
		public int CentroCliente { get; set; }
		public int CPD { get; set; }
		public int Peticion { get; set; }
		public string Tipo { get; set; }
		public int Cuadrilla { get; set; }
		public int NumRemesa { get; set; }
		public int CentroContrato { get; set; }
		public int Contrato { get; set; }
		public string Usuario { get; set; }
		public string NombreUsuarioNET4 { get; set; }
	}
}
