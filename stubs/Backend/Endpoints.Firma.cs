// Backend stand-in: document signing (api/firma) and the signing PINs and mandatory steps (api/Redirect).
using System.Numerics;
using EvvoVan.Models;

namespace EvvoVan.Backend;

public partial class Endpoints
{
	IEnumerable<EnvioSeed> PendientesFirma(Cuenta u) => S.Envios.Where(e => e.Trabajador == u.Trabajador && u.Trabajador > 0 && e.Empresa == u.Empresa && !e.EnvioFirmado);

	EnvioSeed EnvioDe(int empresa, int contrato, string accion, string contador, string entidad) =>
		S.Envios.FirstOrDefault(e => (e.Empresa == empresa || e.RdEmpresa == empresa.ToString()) && e.Contrato == contrato && e.Accion == accion
			&& int.TryParse(contador, out var n) && int.Parse(e.Contador) == n && (string.IsNullOrEmpty(entidad) || e.Entidad == entidad));

	(EnvioSeed Envio, DocFirma Doc) DocDe(string idDoc)
	{
		foreach (var e in S.Envios)
			foreach (var d in e.Docs.Where(d => d.IdDoc == idDoc))
				return (e, d);
		return (null, null);
	}

	static FirmaDocumento VistaEnvio(EnvioSeed e, IEnumerable<EnvioSeed> pendientes)
	{
		var v = Copia<FirmaDocumento>(e);
		v.MostrarAvisoDocsPendFirma = !e.EnvioFirmado && pendientes.Count() > 1;
		v.SoloUnEnvioPendFirma = pendientes.Count() == 1;
		v.Estado = e.EnvioFirmado ? "Firmado" : "Pendiente de firma";
		v.Mensaje = null;
		return v;
	}

	string PdfEnvios(IEnumerable<EnvioSeed> envios) =>
		Pdf.Base64("Documentos para firma", envios.SelectMany(e => e.Docs.Select(d => $"{e.Descripcion} - {d.NombreTipo}: {d.Descripcion} [{d.Estado}]. {d.Texto}")).ToArray());

	static void Visto(DocFirma d)
	{
		if (d.FechaVisualizado == default)
			d.FechaVisualizado = DateTime.Now;
	}

	static string Decidir(DocFirma d, string opcion, string motivo)
	{
		if (opcion != "A" && opcion != "R")
			return "KO-Debes indicar si aceptas o rechazas el documento.";
		if (opcion == "R" && string.IsNullOrWhiteSpace(motivo))
			return "KO-Indica la causa por la cual rechazas el documento.";
		d.Estado = opcion == "A" ? "Aceptado" : "Rechazado";
		d.EstadoPersonalizado = d.Estado;
		d.Observaciones = opcion == "R" ? motivo : null;
		d.FechaEstado = DateTime.Now;
		return "OK";
	}

	void MapFirma(WebApplication app)
	{
		Get(app, "api/firma/GetFirmaDocs", c =>
		{
			var pendientes = S.Envios.Where(e => e.Empresa == c.I("Empresa") && e.Trabajador == c.I("Trabajador") && !e.EnvioFirmado).ToList();
			return S.Envios.Where(e => e.Empresa == c.I("Empresa") && e.Trabajador == c.I("Trabajador") && EnRango(e.FechaInicio, c)
				&& (c.Q("Ambito") != "1" || !e.EnvioFirmado) && (c.Q("Ambito") != "2" || e.EnvioFirmado)).Select(e => VistaEnvio(e, pendientes)).ToList();
		});
		Get(app, "api/firma/GetFirmaDocsRel", c =>
		{
			var e = EnvioDe(c.I("Empresa"), c.I("Contrato"), c.Q("Accion"), c.Q("Contador"), c.Q("Entidad"));
			if (e == null)
				return new List<FirmaDocumentoRel> { new() { Mensaje = "KO-No se encuentra el envío a firma." } };
			bool pin = S.PinReciente(c.Yo(), "FIRMADOCS");
			return e.Docs.OrderBy(d => d.NumDoc).Select(d =>
			{
				var v = Copia<FirmaDocumentoRel>(d);
				v.PinEnviadoUltimos30Minutos = pin;
				v.MensajeDocumentosFirmados = e.EnvioFirmado ? "Documentos firmados el " + e.FechaEnvioFirmado : null;
				v.Mensaje = null;
				return v;
			}).ToList();
		});
		Post<FirmaDocumento>(app, "api/firma/PostObtieneRecMed", (c, f) =>
		{
			var e = f == null ? null : EnvioDe(f.Empresa, f.Contrato, f.Accion, f.Contador, f.Entidad);
			if (e == null)
				return new FirmaDocumentoRecMedico { Mensaje = "KO-No se encuentra el envío a firma." };
			return new FirmaDocumentoRecMedico
			{
				// The app's codes: RMPR asks the worker, whose waiver rejects the envío (RMPRN, mandatory) or not (RMPRS); RMOB: a mandatory exam waived.
				MostrarVentanaRecMedico = e.RecMedico && e.OpcionRecMedico == null, Opcion = e.RecObligatorio && e.OpcionRecMedico == "R" ? "RMOB" : "RMPR",
				HayDocRecRenuncia = e.RecObligatorio ? "RMPRN" : "RMPRS", IdDoc = e.IdDoc,
				Contrato = e.Contrato, NombreCentro = e.NombreCentro, FechaInicio = e.FechaInicio, FechaFinReal = e.FechaFinReal,
				RenuncioPorDefecto = S.Conf(c.Yo().BBDD, e.Empresa).ParamWeb.GetValueOrDefault("RenuncioPorDefecto") == "S",
			};
		});
		Post<string>(app, "api/firma/PostGuardaRecMed", (c, _) =>
		{
			var e = S.Envios.FirstOrDefault(e => e.IdDoc == c.Q("IdDoc"));
			if (e == null)
				return "KO-No se encuentra el envío a firma.";
			if (c.B("AceptarSeleccionado") == c.B("RechazarSeleccionado"))
				return "KO-¡Debe seleccionar una opción!";
			e.OpcionRecMedico = c.B("AceptarSeleccionado") ? "A" : "R";
			S.Registro.Add($"Reconocimiento médico del envío {e.IdDoc}: {e.OpcionRecMedico} por {c.Q("Usuario")} desde {c.Q("IP")}");
			if (e.OpcionRecMedico == "A" || !e.RecObligatorio)
				return "OK";
			// A mandatory exam waived: the envío's documents are rejected and the app leaves it out of the signing.
			e.Docs.ForEach(d => Decidir(d, "R", "Renuncia al reconocimiento médico obligatorio."));
			return "OK-NOREDIRECT";
		});
		Post<FirmaDocumentoVisualizado>(app, "api/firma/PostVisualizado", (c, v) =>
		{
			var (e, d) = DocDe(v?.IDDoc);
			if (d == null)
				return new FirmaDocumentoPDF { Mensaje = "KO-Documento no encontrado." };
			Visto(d);
			return new FirmaDocumentoPDF
			{
				Nombre = $"{d.NombreTipo} {d.Descripcion}.pdf", Archivo = Pdf.Base64(d.Descripcion, d.Texto, $"Puesto: {e.Puesto}", $"Centro: {e.NombreCentro}", $"Inicio: {Api.Fecha(e.FechaInicio)}"),
				Estado = d.Estado, EstadoTexto = d.Estado.ToUpperInvariant(), Empresa = e.Empresa, Centro = e.Centro, Contrato = e.Contrato, Entidad = e.Entidad, Contador = e.Contador,
				RdEmpresa = e.RdEmpresa ?? e.Empresa.ToString(), RdCentro = e.RdCentro ?? e.Centro.ToString(), RdContrato = e.Contrato.ToString(), RdAccion = e.Accion, RdIdDoc = d.IdDoc,
				RdNumDoc = d.NumDoc.ToString(), FechaInicio = e.FechaInicio, FechaFinReal = e.FechaFinReal, Puesto = e.Puesto, CentroCliente = e.NombreCentro, Descripcion = d.Descripcion,
				FechaVencRecMedico = e.FechaVenciRecMedico, RdEntidad = e.Entidad, TipoEntidad = e.TipoEntidad, RutaArchivo = $"{e.IdDoc}/{d.IdDoc}.pdf",
			};
		});
		Post<FirmaDocumentoTodosVisualizados>(app, "api/firma/PostTodosVisualizados", (c, t) =>
		{
			var e = t == null ? null : EnvioDe(t.RdEmpresa != 0 ? t.RdEmpresa : t.Empresa, t.Contrato, t.Accion, t.Contador, t.Entidad);
			if (e == null)
				return "KO-No se encuentra el envío a firma.";
			e.Docs.ForEach(Visto);
			return t.TraeDocumento ? PdfEnvios(new[] { e }) : "OK";
		});
		Post<List<FirmaDocumentoTodosVisualizados>>(app, "api/firma/PostTodosEnviosVisualizados", (c, lista) =>
		{
			var envios = (lista ?? new()).Select(t => EnvioDe(t.RdEmpresa != 0 ? t.RdEmpresa : t.Empresa, t.Contrato, t.Accion, t.Contador, t.Entidad)).ToList();
			if (envios.Count == 0 || envios.Any(e => e == null || e.Trabajador != c.I("Trabajador")))
				return "KO-No se encuentran los envíos a firma.";
			envios.ForEach(e => e.Docs.ForEach(Visto));
			return PdfEnvios(envios);
		});
		Post<FirmaDocumentoAcepRec>(app, "api/firma/PostAceptadoRechazado", (c, a) =>
		{
			var (e, d) = DocDe(a?.IdDoc);
			if (d == null)
				return "KO-Documento no encontrado.";
			if (e.EnvioFirmado)
				return "KO-El envío ya está firmado.";
			if (d.FechaVisualizado == default)
				return "KO-Debes visualizar el documento antes de aceptarlo o rechazarlo.";
			return Decidir(d, a.OpcionSeleccionada, a.MotivoSeleccionado);
		});
		Post<FirmaDocumentoTodosAcepRec>(app, "api/firma/PostTodosAceptadosRechazados", (c, a) =>
		{
			var e = a == null ? null : EnvioDe(a.Empresa, a.Contrato, a.Accion, a.Contador, a.Entidad);
			if (e == null)
				return "KO-No se encuentra el envío a firma.";
			if (e.EnvioFirmado)
				return "KO-El envío ya está firmado.";
			foreach (var d in e.Docs)
			{
				var r = Decidir(d, a.OpcionSeleccionada, a.MotivoSeleccionado);
				if (r != "OK")
					return r;
			}
			return "OK";
		});
		Post<FirmaDocumentoEnvio>(app, "api/firma/PostFirmaDocumento", (c, f) =>
		{
			var yo = c.Yo();
			var e = f == null ? null : EnvioDe(f.EmpresaAcciones, f.Contrato, f.Accion, f.Contador.ToString(), f.Entidad);
			if (e == null)
				return "KO-No se encuentra el envío a firma.";
			if (e.EnvioFirmado)
				return "KO-El envío ya está firmado.";
			var error = S.ComprobarPin(yo, "FIRMADOCS", f.PINFirma, f.PwdCertificadoPFX);
			if (error != "")
				return "KO-" + error[(error.IndexOf('-') + 1)..];
			if (e.RecMedico && e.OpcionRecMedico == null)
				return "KO-Antes de firmar indica si aceptas el reconocimiento médico.";
			if (e.Docs.Any(d => d.Estado == "Rechazado"))
				return "KO-Existe algún documento rechazado, no se puede firmar el envío.";
			if (e.Docs.Any(d => d.Estado != "Aceptado"))
				return "KO-Existen documentos pendientes de aceptar.";
			e.EnvioFirmado = true;
			e.FechaEnvioFirmado = Api.Fecha(DateTime.Today);
			var email = S.Candi(yo.Empresa, yo.Candidato)?.Email ?? yo.Usuario;
			S.Enviar("email", email, $"Documentos firmados del envío {e.Descripcion} ({e.Docs.Count} documentos) firmados por {f.Usuario} desde {f.IP}");
			return "OK-Enviado email a " + email + (PendientesFirma(yo).Any() ? ";OBLIGATORIOSEGUIRFIRMANDO" : "");
		});
		Get(app, "api/firma/GetHayDocumentosPendientesFirma", c => S.CuentaTrabajador(c.I("Empresa"), c.I("Trabajador")) is Cuenta u && PendientesFirma(u).Any() ? "S" : "N");

		Get(app, "api/Redirect/GetRedirect", c => S.CuentaDe(c.I("Empresa"), c.I("Candidato")) is Cuenta u ? Pasos(u).ElementAtOrDefault(c.I("iPaso")) ?? "" : "KO-No existe el usuario.");
		Post<string>(app, "api/Redirect/AceptarRGPD", (c, texto) =>
		{
			var u = S.CuentaDe(c.I("Empresa"), c.I("Candidato"));
			if (u == null)
				return "KO-No existe el usuario.";
			u.RGPDAceptado = true;
			S.Registro.Add($"RGPD aceptado por {u.Usuario} el {DateTime.Now:dd/MM/yyyy HH:mm}: {texto}");
			return "OK";
		});
		Get(app, "api/Redirect/GenerarEnviarPIN", c =>
		{
			var tipo = c.Q("TipoDocumento");
			if (tipo == "FIRMADOCS")
			{
				var e = EnvioDe(c.I("RdEmpresa") != 0 ? c.I("RdEmpresa") : c.I("Empresa"), c.I("Contrato"), c.Q("TipoContratoOtros"), c.Q("Contador"), null)
					?? S.Envios.FirstOrDefault(x => x.Contrato == c.I("Contrato") && x.Accion == c.Q("TipoContratoOtros") && x.Trabajador == c.Yo().Trabajador && !x.EnvioFirmado);
				if (e == null)
					return "KO-No se encuentra el envío a firma.";
				if (e.Docs.Any(d => d.Estado != "Aceptado"))
					return "KO-Acepta todos los documentos antes de solicitar el código de firma.";
			}
			S.GenerarPin(c.Yo(), tipo);
			return "OK";
		});
		Post<List<FirmaDocumento>>(app, "api/Redirect/GenerarEnviarPINConListaEnvios", (c, lista) =>
		{
			if (lista == null || lista.Count == 0)
				return "KO-Selecciona al menos un envío.";
			S.GenerarPin(c.Yo(), c.Q("TipoDocumento"));
			return "OK";
		});
		Get(app, "api/Redirect/ComprobarPINContra", c => S.ComprobarPin(c.Yo(), c.Q("TipoDocumento"), c.Q("PIN"), c.Q("Contraseña")) is var e && e == "" ? "OK" : e);
		Post(app, "api/Redirect/AceptarAutorizacionFD", c => Firmado(c, "N4AF", u => u.AutorizaFD = true));
		Post(app, "api/Redirect/AceptarComprobacionIBAN", c =>
		{
			var iban = c.Q("IBAN").Replace(" ", "").ToUpperInvariant();
			if (iban != "" && !IbanValido(iban))
				return "KO-El IBAN no es correcto.";
			return Firmado(c, "N4IF", u =>
			{
				u.IBANComprobado = true;
				if (iban != "")
					S.Candi(u.Empresa, u.Candidato).IBAN = iban;
			});
		});
		Post(app, "api/Redirect/AceptarSolicitudCambioIRPF", c =>
		{
			var sol = S.Solicitudes.FirstOrDefault(s => s.NumSolicitud == c.I("CodSolicitud") && s.Trabajador == c.I("Trabajador"));
			if (sol == null)
				return "KO-No existe la solicitud de cambio de IRPF.";
			return Firmado(c, "N4CM", u => S.Registro.Add($"Solicitud {sol.NumSolicitud}: IRPF {c.Q("IrpfSolicitado")} % para {c.Q("EjercicioIRPF")} firmada por {u.Usuario}"));
		});
	}

	string Firmado(HttpContext c, string tipo, Action<Cuenta> hecho)
	{
		var u = S.CuentaDe(c.I("Empresa"), c.I("Candidato"));
		if (u == null)
			return "KO-No existe el usuario.";
		var error = S.ComprobarPin(u, tipo, c.Q("PIN"), c.Q("Contraseña"));
		if (error != "")
			return "KO-" + error[(error.IndexOf('-') + 1)..];
		hecho(u);
		S.Registro.Add($"{tipo} firmado por {c.Q("Usuario")} desde {c.Q("IP")} ({c.Q("Dispositivo")})");
		return "OK";
	}

	/// <summary>IBAN check digits (ISO 13616, mod 97).</summary>
	static bool IbanValido(string iban)
	{
		if (iban.Length < 15 || iban.Length > 34 || !iban.All(char.IsLetterOrDigit))
			return false;
		var digitos = string.Concat((iban[4..] + iban[..4]).Select(ch => char.IsDigit(ch) ? ch.ToString() : (ch - 'A' + 10).ToString()));
		return BigInteger.Parse(digitos) % 97 == 1;
	}
}
