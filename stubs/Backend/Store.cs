// Backend stand-in: the in-memory store of the REST backend, seeded at start from seed.json.
using System.Globalization;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using EvvoVan.Models;
using EvvoVan.Models.CustomModels;
using Newtonsoft.Json;

namespace EvvoVan.Backend;

/// <summary>One user account in one company: what Loginapp checks and a token stands for.</summary>
public class Cuenta
{
	public string Usuario { get; set; }
	public string Password { get; set; }
	public int BBDD { get; set; }
	public int Empresa { get; set; }
	public int Candidato { get; set; }
	public int Trabajador { get; set; }
	public bool EmailVerificado { get; set; }
	public bool SolicitarCambioContra { get; set; }
	public bool ModoOscuro { get; set; }
	public bool RecibeNotificaciones { get; set; }
	public string NombreImagen { get; set; }
	public string Imagen { get; set; }
	public bool RGPDAceptado { get; set; }
	public bool AutorizaFD { get; set; }
	public bool IBANComprobado { get; set; }
	public bool FirmaAvanzada { get; set; }
	public string ClavePFX { get; set; }
	public decimal PorcentajeIRPF { get; set; }
	public Login Modulos { get; set; } = new();
	[JsonIgnore] public string Clave => $"{BBDD}/{Empresa}/{Candidato}";
}

/// <summary>Company settings and look-ups that belong to one company.</summary>
public class EmpresaConfig
{
	public int BBDD { get; set; }
	public int Empresa { get; set; }
	public string Nombre { get; set; }
	public bool Registro { get; set; }
	public bool EnvioPINFirmaViaEmail { get; set; }
	public bool CertificadoDiscapacidadObligatorio { get; set; }
	public bool UsaModoSeguro { get; set; }
	public int MinCaracteres { get; set; }
	public int MaxCaracteres { get; set; }
	public Dictionary<string, string> ParamWeb { get; set; } = new(StringComparer.OrdinalIgnoreCase);
	public List<ClaseGenerica> Centros { get; set; } = new();
	public List<ClaseGenerica> RRSS { get; set; } = new();
	public List<Motivo> Motivos { get; set; } = new();
	public List<TipoDocSeed> TiposDocumento { get; set; } = new();
	public List<TipoDocumento> TiposNomina { get; set; } = new();
	public List<Vestuario> Prendas { get; set; } = new();
	public List<string> Autorizadores { get; set; } = new();
}

public class TipoDocSeed : TipoDocumento
{
	public bool Subida { get; set; }
	public bool Obligatorio { get; set; }
}

/// <summary>A look-up entry that belongs to a parent value (titulaciones by nivel, municipios by código postal).</summary>
public class ItemDe : ClaseGenerica
{
	public string De { get; set; }
}

public class CvSeed
{
	public int Empresa { get; set; }
	public int Candidato { get; set; }
	public string Nombre { get; set; }
	public string Texto { get; set; }
	public byte[] CV { get; set; }
}

public class VestuarioCandidato
{
	public int Empresa { get; set; }
	public int Candidato { get; set; }
	public string IdPrenda { get; set; }
	public string IdTalla { get; set; }
}

/// <summary>A document with its file. Ambito: EMPRESA, TRABAJADOR, NOMINA, PRESENCIA, JUSTIFICANTE, IBAN.</summary>
public class DocSeed : Documento
{
	public string Ambito { get; set; }
	public int CodTrabajador { get; set; }
	public int Candidato { get; set; }
	public int Solicitud { get; set; }
	public string Texto { get; set; }
}

public class ContratoSeed : ContratoActivo
{
	public int Trabajador { get; set; }
	public string Puesto { get; set; }
	public string TipoCto { get; set; } = "Indefinido";
	public string NivelSalarial { get; set; }
	public double Latitud { get; set; }
	public double Longitud { get; set; }
	public int Metros { get; set; } = 200;
	public string Direccion { get; set; }
	public bool Bloqueado { get; set; }
	public bool PermiteSinPresencias { get; set; }
	public string TipoDiasVacaciones { get; set; } = "N";
	public int DiasVacaciones { get; set; } = 30;
	public List<Incidencia> Incidencias { get; set; } = new();
}

public class Fichaje
{
	public int Empresa { get; set; }
	public int Centro { get; set; }
	public int Cliente { get; set; }
	public int CentroCliente { get; set; }
	public int Trabajador { get; set; }
	public DateTime FechaHora { get; set; }
	public string Tipo { get; set; }
	public string Incidencia { get; set; }
	public double Latitud { get; set; }
	public double Longitud { get; set; }
	public string Direccion { get; set; }
	public string IP { get; set; }
	public string InfoMovil { get; set; }
}

public class ConceptoSeed : Concepto
{
	public int Empresa { get; set; }
	public int Cliente { get; set; }
	public string Tipo { get; set; }
}

public class ParteGuardado : Parte
{
	public bool PorConceptos { get; set; }
	public string Usuario { get; set; }
	public List<string> Incidencias { get; set; } = new();
}

public class Jornada
{
	public int Empresa { get; set; }
	public int Trabajador { get; set; }
	public List<int> DiasSemana { get; set; } = new();
	public TimeSpan Entrada { get; set; }
	public TimeSpan Salida { get; set; }
	public string Subject { get; set; }
	public string Location { get; set; }
	public string Description { get; set; }
}

public class DiaEspecial : Calendario
{
	public int Trabajador { get; set; }
}

public class PresenciaSeed : Presencia
{
	public int Trabajador { get; set; }
	public DateTime Mes { get; set; }
}

public class EnvioSeed : FirmaDocumento
{
	public bool RecMedico { get; set; }
	/// <summary>A mandatory exam: waiving it rejects the envío's documents.</summary>
	public bool RecObligatorio { get; set; }
	public string OpcionRecMedico { get; set; }
	public List<DocFirma> Docs { get; set; } = new();
}

public class DocFirma : FirmaDocumentoRel
{
	public string Texto { get; set; }
}

public class OfertaSeed : CardDataModel
{
	public int BBDD { get; set; }
	public DateTime Publicada { get; set; }
}

public class Inscripcion
{
	public int BBDD { get; set; }
	public int Empresa { get; set; }
	public int Centro { get; set; }
	public int Oferta { get; set; }
	public long Candidato { get; set; }
	public DateTime Fecha { get; set; }
}

public class VideoSeed
{
	public int Empresa { get; set; }
	public int ID { get; set; }
	public string Titulo { get; set; }
	public string Descripcion { get; set; }
	public string Enlace { get; set; }
	public string URLEnlace { get; set; }
	public string Miniatura { get; set; }
}

public class VideoVisto
{
	public int ID { get; set; }
	public int Trabajador { get; set; }
	public DateTime Fecha { get; set; }
	public string Usuario { get; set; }
	public string IP { get; set; }
}

public class SolicitudSeed : SolicitudVacaciones
{
	public List<AutorizadorVacaciones> Autorizadores { get; set; } = new();
}

public class ProduccionSeed
{
	public int Empresa { get; set; }
	public int Centro { get; set; }
	public string NombreCentro { get; set; }
	public int Cliente { get; set; }
	public string NombreCliente { get; set; }
	public int CentroCliente { get; set; }
	public string NombreCentroCliente { get; set; }
	public int Responsable { get; set; }
	public string NombreResponsable { get; set; }
	public int Cuadrante { get; set; }
	public int Linea { get; set; }
	public bool TrabajadorGrabaProduccion { get; set; }
	public List<TrabajadorCuadrante> Trabajadores { get; set; } = new();
	public List<Concepto> Presencias { get; set; } = new();
	public List<Concepto> Ausencias { get; set; } = new();
	public List<ConceptoLineaProduccion> Lineas { get; set; } = new();
	public List<DateTime> DiasCerrados { get; set; } = new();
	public List<TrabajadorCuadrante> Detalles { get; set; } = new();
}

public class IrpfSeed : DatosIRPF
{
	public int Empresa { get; set; }
	public int Candidato { get; set; }
}

/// <summary>A message the backend "sent" (PIN, recovery mail, welcome mail): kept and printed, never delivered.</summary>
public record Envio(DateTime Fecha, string Canal, string Destino, string Texto);

public class Seed
{
	public List<BBDDEmpresa> Empresas { get; set; } = new();
	public List<EmpresaConfig> Config { get; set; } = new();
	public List<Cuenta> Usuarios { get; set; } = new();
	public List<Candidato> Candidatos { get; set; } = new();
	public Dictionary<string, List<ItemDe>> Listas { get; set; } = new(StringComparer.OrdinalIgnoreCase);
	public List<TipoPermiso> TiposPermiso { get; set; } = new();
	public List<Estudio> Estudios { get; set; } = new();
	public List<Idioma> Idiomas { get; set; } = new();
	public List<Experiencia> Experiencias { get; set; } = new();
	public List<Clasificacion> Clasificaciones { get; set; } = new();
	public List<VestuarioCandidato> Tallas { get; set; } = new();
	public List<CvSeed> CVs { get; set; } = new();
	public List<DocSeed> Documentos { get; set; } = new();
	public List<ContratoSeed> Contratos { get; set; } = new();
	public List<Fichaje> Fichajes { get; set; } = new();
	public List<ConceptoSeed> Conceptos { get; set; } = new();
	public List<ParteGuardado> Partes { get; set; } = new();
	public List<Jornada> Jornadas { get; set; } = new();
	public List<DiaEspecial> DiasEspeciales { get; set; } = new();
	public List<PresenciaSeed> Presencias { get; set; } = new();
	public List<EnvioSeed> Envios { get; set; } = new();
	public List<SMS> Mensajes { get; set; } = new();
	public List<OfertaSeed> Ofertas { get; set; } = new();
	public List<Inscripcion> Inscripciones { get; set; } = new();
	public List<VideoSeed> Videos { get; set; } = new();
	public List<VideoVisto> VideosVistos { get; set; } = new();
	public List<SolicitudSeed> Solicitudes { get; set; } = new();
	public List<ProduccionSeed> Produccion { get; set; } = new();
	public List<IrpfSeed> DatosIRPF { get; set; } = new();
}

/// <summary>
/// The whole state of the backend. Every endpoint reads and changes it under one lock, so a
/// POST is seen by the next GET.
/// </summary>
public class Store : Seed
{
	public static readonly CultureInfo Es = CultureInfo.GetCultureInfo("es-ES");
	public readonly object Lock = new();
	public readonly Dictionary<string, string> Tokens = new();
	public readonly Dictionary<string, (string Pin, DateTime Fecha)> Pins = new();
	public readonly List<Envio> Enviados = new();
	public readonly List<Contacto> Contactos = new();
	public readonly List<string> Dispositivos = new();
	public readonly List<string> Registro = new();

	public static Store Load(string path)
	{
		var settings = new JsonSerializerSettings { Converters = { new FechaRelativa() } };
		var store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(path), settings);
		foreach (var d in store.Documentos.Where(d => d.Archivo == null))
			d.Archivo = Pdf.Base64(d.Nombre, d.Texto ?? d.Descripcion ?? d.Nombre);
		foreach (var d in store.Documentos.Where(d => d.Ambito == "NOMINA" && d.MesLiquidacion == 0))
			(d.MesLiquidacion, d.AnyoLiquidacion, d.FechaDesde, d.FechaHasta) = (d.FechaLiquidacion.Month, d.FechaLiquidacion.Year, d.FechaLiquidacion, d.FechaLiquidacion.AddMonths(1).AddDays(-1));
		// The app names the record's file after its period, so the period holds no slash.
		foreach (var p in store.Presencias.Where(p => p.Periodo == null))
			p.Periodo = p.Mes.ToString("MM-yyyy");
		foreach (var e in store.Envios.Where(e => e.EnvioFirmado && e.FechaEnvioFirmado == null))
			e.FechaEnvioFirmado = e.Docs.Max(d => d.FechaEstado).ToString("dd/MM/yyyy");
		return store;
	}

	public Cuenta Cuenta(string token) =>
		token != null && Tokens.TryGetValue(token, out var clave) ? Usuarios.FirstOrDefault(u => u.Clave == clave) : null;

	public string NuevoToken(Cuenta cuenta)
	{
		var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
		Tokens[token] = cuenta.Clave;
		return token;
	}

	public EmpresaConfig Conf(int bbdd, int empresa) =>
		Config.FirstOrDefault(c => c.BBDD == bbdd && c.Empresa == empresa) ?? Config.FirstOrDefault(c => c.Empresa == empresa) ?? Config.First();

	public Candidato Candi(int empresa, long codigo) =>
		Candidatos.FirstOrDefault(c => c.Codigo == codigo && c.Empresa == empresa) ?? Candidatos.FirstOrDefault(c => c.Codigo == codigo);

	public Cuenta CuentaDe(int empresa, long candidato) =>
		Usuarios.FirstOrDefault(u => u.Empresa == empresa && u.Candidato == candidato) ?? Usuarios.FirstOrDefault(u => u.Candidato == candidato);

	public Cuenta CuentaTrabajador(int empresa, int trabajador) =>
		Usuarios.FirstOrDefault(u => u.Empresa == empresa && u.Trabajador == trabajador && trabajador > 0);

	public string Nombre(Candidato c) => c == null ? "" : $"{c.Nombre} {c.Apellido1} {c.Apellido2}".Trim();

	public void Enviar(string canal, string destino, string texto)
	{
		Enviados.Add(new Envio(DateTime.Now, canal, destino, texto));
		Console.WriteLine($"[backend] {canal} {destino}: {texto}");
	}

	/// <summary>Generates a signing PIN for the account and sends it by SMS or e-mail.</summary>
	public string GenerarPin(Cuenta cuenta, string tipo)
	{
		var pin = RandomNumberGenerator.GetInt32(0, 1000000).ToString("000000");
		Pins[cuenta.Clave + "|" + tipo] = (pin, DateTime.Now);
		var candi = Candi(cuenta.Empresa, cuenta.Candidato);
		if (Conf(cuenta.BBDD, cuenta.Empresa).EnvioPINFirmaViaEmail || cuenta.Modulos.UsaEnvioPINFirmaViaEmail)
			Enviar("email", candi?.Email ?? cuenta.Usuario, $"Tu código de firma ({tipo}) es {pin}");
		else
			Enviar("sms", candi?.TelefMovil ?? "", $"Tu código de firma ({tipo}) es {pin}");
		return pin;
	}

	public bool PinReciente(Cuenta cuenta, string tipo) =>
		Pins.TryGetValue(cuenta.Clave + "|" + tipo, out var p) && (DateTime.Now - p.Fecha).TotalMinutes <= 30;

	/// <summary>Checks a PIN (tipo null = any live PIN of the account) and, with advanced signing, the certificate key: "" or a KO1-/KO2- text.</summary>
	public string ComprobarPin(Cuenta cuenta, string tipo, string pin, string clave)
	{
		var vivos = Pins.Where(p => p.Key.StartsWith(cuenta.Clave + "|") && (tipo == null || p.Key == cuenta.Clave + "|" + tipo)).Select(p => p.Value).ToList();
		if (string.IsNullOrWhiteSpace(pin))
			return "KO1-Introduce el código de firma.";
		if (!vivos.Any(p => p.Pin == pin.Trim()))
			return "KO1-El código de firma no es correcto.";
		if (!vivos.Any(p => p.Pin == pin.Trim() && (DateTime.Now - p.Fecha).TotalMinutes <= 30))
			return "KO1-El código de firma ha caducado, solicita uno nuevo.";
		if (cuenta.FirmaAvanzada && clave != cuenta.ClavePFX)
			return "KO2-La contraseña del certificado no es correcta.";
		return "";
	}

	public List<Calendario> Dias(int empresa, int trabajador, DateTime desde, DateTime hasta)
	{
		var result = new List<Calendario>();
		int id = 1;
		for (var dia = desde.Date; dia <= hasta.Date; dia = dia.AddDays(1))
		{
			var especial = DiasEspeciales.FirstOrDefault(d => d.Trabajador == trabajador && d.StartTime.Date == dia);
			bool hayPresencias = Fichajes.Any(f => f.Trabajador == trabajador && f.FechaHora.Date == dia) || Partes.Any(p => p.Trabajador == trabajador && p.FechaParte.Date == dia);
			if (especial != null)
			{
				result.Add(new Calendario { Id = id++, StartTime = especial.StartTime, EndTime = especial.EndTime, Subject = especial.Subject, Location = especial.Location, Description = especial.Description,
					TipoDia = especial.TipoDia, TipoSuspensionInactividad = especial.TipoSuspensionInactividad, Observaciones = especial.Observaciones, LabelId = especial.LabelId, HayPresencias = hayPresencias });
				continue;
			}
			foreach (var j in Jornadas.Where(j => j.Trabajador == trabajador && (empresa <= 0 || j.Empresa == empresa) && j.DiasSemana.Contains(((int)dia.DayOfWeek + 6) % 7 + 1)))
				result.Add(new Calendario { Id = id++, StartTime = dia + j.Entrada, EndTime = dia + j.Salida, Subject = j.Subject, Location = j.Location, Description = j.Description, HayPresencias = hayPresencias });
		}
		return result;
	}

	// AES-256-CBC, PKCS7, key = SHA-256("EvvoVan"), IV = 16 zero bytes, Base64: the app's FuncionesGlobales.Encrypt.
	static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("EvvoVan"));

	public static string Decrypt(string cifrado)
	{
		try
		{
			using var aes = Aes.Create();
			aes.Key = Key;
			return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(cifrado), new byte[16]));
		}
		catch (Exception)
		{
			return null;
		}
	}

	public static string Encrypt(string plano)
	{
		using var aes = Aes.Create();
		aes.Key = Key;
		return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(plano), new byte[16]));
	}
}

/// <summary>Seed dates relative to the day the backend starts: "hoy", "hoy-3", "hoy+2 08:30", "mes-1" (first day of a month).</summary>
class FechaRelativa : JsonConverter
{
	static readonly Regex Rel = new(@"^(hoy|mes)([+-]\d+)?(?: (\d{1,2}:\d{2}))?$");

	public override bool CanConvert(Type t) => t == typeof(DateTime) || t == typeof(DateTime?);

	public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer serializer)
	{
		if (reader.TokenType == JsonToken.Null)
			return null;
		if (reader.TokenType == JsonToken.Date)
			return (DateTime)reader.Value;
		var s = (string)reader.Value;
		var m = Rel.Match(s);
		if (!m.Success)
			return DateTime.Parse(s, CultureInfo.InvariantCulture);
		int n = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
		var hoy = DateTime.Today;
		var fecha = m.Groups[1].Value == "hoy" ? hoy.AddDays(n) : new DateTime(hoy.Year, hoy.Month, 1).AddMonths(n);
		return m.Groups[3].Success ? fecha + TimeSpan.Parse(m.Groups[3].Value) : fecha;
	}

	public override bool CanWrite => false;

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
}

/// <summary>Writes one-page PDF files from text and reads the text back (the files the documents hold).</summary>
public static class Pdf
{
	public static byte[] Create(string titulo, IEnumerable<string> lineas)
	{
		var contenido = new StringBuilder("BT /F1 16 Tf 50 790 Td (" + Escape(titulo) + ") Tj /F1 11 Tf 0 -28 Td");
		foreach (var linea in lineas.SelectMany(l => (l ?? "").Split('\n')).Take(60))
			contenido.Append(" (" + Escape(linea) + ") Tj 0 -15 Td");
		contenido.Append(" ET");
		var objetos = new[]
		{
			"<< /Type /Catalog /Pages 2 0 R >>",
			"<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
			"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
			$"<< /Length {Encoding.Latin1.GetByteCount(contenido.ToString())} >>\nstream\n{contenido}\nendstream",
			"<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
		};
		var pdf = new StringBuilder("%PDF-1.4\n");
		var offsets = new List<int>();
		for (int i = 0; i < objetos.Length; i++)
		{
			offsets.Add(Encoding.Latin1.GetByteCount(pdf.ToString()));
			pdf.Append($"{i + 1} 0 obj\n{objetos[i]}\nendobj\n");
		}
		int xref = Encoding.Latin1.GetByteCount(pdf.ToString());
		pdf.Append($"xref\n0 {objetos.Length + 1}\n0000000000 65535 f \n");
		foreach (var o in offsets)
			pdf.Append($"{o:0000000000} 00000 n \n");
		pdf.Append($"trailer\n<< /Size {objetos.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
		return Encoding.Latin1.GetBytes(pdf.ToString());
	}

	public static string Base64(string titulo, params string[] lineas) => Convert.ToBase64String(Create(titulo, lineas));

	static string Escape(string s) => new string((s ?? "").Select(c => c > 255 ? '?' : c).ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");

	/// <summary>The text shown by a PDF's Tj/TJ operators, in plain or Flate-compressed content streams; null when the bytes are no PDF.</summary>
	public static string Texto(byte[] pdf)
	{
		var raw = Encoding.Latin1.GetString(pdf);
		if (!raw.StartsWith("%PDF"))
			return null;
		var texto = new StringBuilder();
		foreach (Match s in Regex.Matches(raw, @"<<(.*?)>>\s*stream\r?\n(.*?)endstream", RegexOptions.Singleline))
		{
			var datos = s.Groups[2].Value;
			if (s.Groups[1].Value.Contains("/FlateDecode"))
			{
				try
				{
					using var z = new ZLibStream(new MemoryStream(Encoding.Latin1.GetBytes(datos)), CompressionMode.Decompress);
					using var r = new StreamReader(z, Encoding.Latin1);
					datos = r.ReadToEnd();
				}
				catch (Exception)
				{
					continue;
				}
			}
			foreach (Match t in Regex.Matches(datos, @"\((.*?)(?<!\\)\)\s*'?(Tj|TJ|')?"))
				texto.Append(t.Groups[1].Value.Replace("\\(", "(").Replace("\\)", ")").Replace("\\\\", "\\")).Append(t.Groups[2].Value == "Tj" ? "\n" : " ");
		}
		return texto.ToString().Trim();
	}
}
