// Backend stand-in: requests (vacation, leave, IRPF change ...) and their authorisers (api/solicitudesvacaciones).
using EvvoVan.Models;

namespace EvvoVan.Backend;

public partial class Endpoints
{
	SolicitudSeed Solicitud(int empresa, int centro, int numero) =>
		S.Solicitudes.FirstOrDefault(s => s.NumSolicitud == numero && (empresa <= 0 || s.Empresa == empresa) && (centro <= 0 || s.Centro == centro));

	static SolicitudVacaciones VistaSolicitud(SolicitudSeed s)
	{
		var v = Copia<SolicitudVacaciones>(s);
		v.Mensaje = null;
		return v;
	}

	bool Filtro(SolicitudSeed s, HttpContext c) => Api.EnRango(s.FechaApertura, c.F("fechaDesde"), c.F("fechaHasta"))
		&& (c.Q("tipoSolicitud") == "" || s.TipoSolicitud == c.Q("tipoSolicitud")) && (c.Q("tipoEstado") == "" || s.Estado == c.Q("tipoEstado"));

	List<Cuenta> Autorizadores(int bbdd, int empresa) => S.Conf(bbdd, empresa).Autorizadores.Select(a => S.Usuarios.FirstOrDefault(u => string.Equals(u.Usuario, a, StringComparison.OrdinalIgnoreCase))).Where(u => u != null).ToList();

	bool EsAutorizador(HttpContext c, int empresa) => Autorizadores(c.Yo().BBDD, empresa).Any(u => u.Candidato.ToString() == c.Q("codigousuario") || u.Usuario == c.Q("usuario"));

	void Estado(SolicitudSeed s)
	{
		var nombre = S.Listas.GetValueOrDefault("TiposEstado");
		if (s.Autorizadores.Any(a => a.Estado == "R"))
			s.Estado = "R";
		else if (s.Autorizadores.Count > 0 && s.Autorizadores.All(a => a.Estado == "A"))
			s.Estado = "A";
		s.EstadoSol = nombre?.FirstOrDefault(e => e.Valor == s.Estado)?.Descripcion ?? s.Estado;
	}

	void MapSolicitudes(WebApplication app)
	{
		const string R = "api/solicitudesvacaciones/";
		Get(app, R + "GetNumITContraPeriodo", c => S.Solicitudes.Count(s => s.Empresa == c.I("Empresa") && s.Centro == c.I("Sucursal") && s.Contrato == c.I("Contrato") && s.TipoSolicitud == "IT"
			&& s.Estado != "X" && s.FechaInicio <= (c.F("fechaHasta") ?? DateTime.MaxValue) && (s.FechaFin ?? DateTime.MaxValue) >= (c.F("fechaDesde") ?? DateTime.MinValue)));
		Get(app, R + "GetSolicitudesVacaciones", c => S.Solicitudes.Where(s => s.Empresa == c.I("empresa") && s.Trabajador == c.I("trabajador") && Filtro(s, c))
			.OrderByDescending(s => s.FechaApertura).Select(VistaSolicitud).ToList());
		Get(app, R + "GetSolicitudesVacacionesAutorizar", c => S.Solicitudes.Where(s => s.Autorizadores.Any(a => a.Usuario == c.Q("usuario") || a.Usuario == c.Yo().Usuario)
			&& Es(s.Empresa, c.I("empresa")) && Es(s.Centro, c.I("sucursal")) && Es(s.Cliente, c.I("cliente")) && Es(s.CentroCliente, c.I("cencli")) && Es(s.Trabajador, c.I("trabajador")) && Filtro(s, c))
			.OrderByDescending(s => s.FechaApertura).Select(VistaSolicitud).ToList());
		Get(app, R + "GetTiposSolicitud", c => (c.B("bTodos") ? new[] { new ClaseGenerica("", "Todas") } : Array.Empty<ClaseGenerica>()).Concat(Lista("TiposSolicitud")).ToList());
		Get(app, R + "GetTiposEstado", c => new[] { new ClaseGenerica("", "Todos") }.Concat(Lista("TiposEstado")).ToList());
		Get(app, R + "GetTiposPermiso", c => S.TiposPermiso);
		Get(app, R + "GetSolicitud", c => Solicitud(c.I("Empresa"), c.I("Centro"), c.I("Codigo")) is SolicitudSeed s ? VistaSolicitud(s) : new SolicitudVacaciones("KO-No existe la solicitud."));
		Get(app, R + "GetPorcentajeIRPFTrabajador", c => S.CuentaTrabajador(c.I("Empresa"), c.I("Trabajador"))?.PorcentajeIRPF ?? -1);
		Get(app, R + "GetExistenSolicitudesIRPFPendientes", c => S.Solicitudes.Any(s => s.Empresa == c.I("Empresa") && s.Trabajador == c.I("Trabajador") && s.TipoSolicitud == "N4CM" && s.Estado == "P"));
		Post<SolicitudSeed>(app, R + "PostInsertSolicitud", (c, s) =>
		{
			if (s == null || S.CuentaTrabajador(s.Empresa, s.Trabajador) == null)
				return "KO-No existe el trabajador.";
			if (string.IsNullOrWhiteSpace(s.TipoSolicitud))
				return "KO-El tipo de solicitud es obligatorio.";
			if (s.FechaInicio != null && s.FechaFin != null && s.FechaFin < s.FechaInicio)
				return "KO-La fecha fin debe ser posterior a la fecha de inicio.";
			if (s.TipoSolicitud == "N4CM" && S.Solicitudes.Any(o => o.Trabajador == s.Trabajador && o.TipoSolicitud == "N4CM" && o.Estado == "P"))
				return "KO-Ya tienes una solicitud de cambio de IRPF pendiente.";
			if (S.Contratos.FirstOrDefault(x => x.Empresa == s.Empresa && x.CentroxContra == s.Centro && x.Contrato == s.Contrato) is ContratoSeed k)
				(s.Cliente, s.NombreCliente, s.CentroCliente, s.NombreCentroCliente) = (k.Cliente, k.NombreCliente, k.CentroCliente, k.NombreCentroCliente);
			s.NumSolicitud = S.Solicitudes.Select(o => o.NumSolicitud).DefaultIfEmpty().Max() + 1;
			s.FechaApertura = DateTime.Now;
			s.Estado = "P";
			s.TipoNombre = S.Listas.GetValueOrDefault("TiposSolicitud")?.FirstOrDefault(t => t.Valor == s.TipoSolicitud)?.Descripcion ?? s.TipoSolicitud;
			s.Autorizadores = new();
			Estado(s);
			S.Solicitudes.Add(s);
			return "OK-" + s.NumSolicitud;
		});
		Post<SolicitudSeed>(app, R + "PostUpdateSolicitud", (c, s) =>
		{
			var o = s == null ? null : Solicitud(s.Empresa, s.Centro, s.NumSolicitud);
			if (o == null)
				return "KO-No existe la solicitud.";
			if (o.Estado != "P")
				return "KO-La solicitud ya está tramitada.";
			if (s.FechaInicio != null && s.FechaFin != null && s.FechaFin < s.FechaInicio)
				return "KO-La fecha fin debe ser posterior a la fecha de inicio.";
			(s.FechaApertura, s.Estado, s.Autorizadores, s.TipoNombre) = (o.FechaApertura, o.Estado, o.Autorizadores, o.TipoNombre);
			Estado(s);
			S.Solicitudes[S.Solicitudes.IndexOf(o)] = s;
			return "OK";
		});
		Post<SolicitudSeed>(app, R + "PostUpdateEstadoSolicitud", (c, s) =>
		{
			var o = s == null ? null : Solicitud(s.Empresa, s.Centro, s.NumSolicitud);
			if (o == null)
				return "KO-No existe la solicitud.";
			if (!Lista("TiposEstado").Any(e => e.Valor == s.Estado))
				return "KO-Estado desconocido.";
			o.Estado = s.Estado;
			o.EstadoSol = S.Listas["TiposEstado"].First(e => e.Valor == s.Estado).Descripcion;
			S.Registro.Add($"Solicitud {o.NumSolicitud} pasa a {o.Estado} por {c.Q("usuario")} desde {c.Q("ip")} ({c.Q("DispositivoNavegador")})");
			return "OK";
		});
		Post<SolicitudSeed>(app, R + "PostDeleteSolicitud", (c, s) =>
		{
			var o = s == null ? null : Solicitud(s.Empresa, s.Centro, s.NumSolicitud);
			if (o == null)
				return "KO-No existe la solicitud.";
			S.Solicitudes.Remove(o);
			S.Documentos.RemoveAll(d => d.Solicitud == o.NumSolicitud && (d.Ambito == "JUSTIFICANTE" || d.Ambito == "IBAN"));
			return "OK";
		});
		Post(app, R + "PostAnularSolicitud", c =>
		{
			var o = Solicitud(c.I("empresa"), c.I("centro"), c.I("codigo"));
			if (o == null)
				return "KO-No existe la solicitud.";
			if (o.Estado != "P")
				return "KO-Solo se pueden anular solicitudes pendientes.";
			o.Estado = "X";
			o.EstadoSol = S.Listas.GetValueOrDefault("TiposEstado")?.FirstOrDefault(e => e.Valor == "X")?.Descripcion ?? "Anulada";
			return "OK";
		});
		Post<SolicitudSeed>(app, R + "PostInsertAutorizadores", (c, s) =>
		{
			var o = s == null ? null : Solicitud(s.Empresa, s.Centro, s.NumSolicitud);
			if (o == null)
				return "KO-No existe la solicitud.";
			var autorizadores = Autorizadores(c.I("BBDD"), o.Empresa);
			if (autorizadores.Count == 0)
				return "KO-La empresa no tiene autorizadores.";
			o.Autorizadores = autorizadores.Select(u => new AutorizadorVacaciones { Usuario = u.Usuario, NombreUsuario = S.Nombre(S.Candi(u.Empresa, u.Candidato)), Estado = "P", EsUsuarioAutorizador = true }).ToList();
			foreach (var u in autorizadores)
				S.Enviar("email", u.Usuario, $"Tienes la solicitud {o.NumSolicitud} ({o.TipoNombre}) pendiente de autorizar.");
			return "OK";
		});
		Post(app, R + "PostUpdateAutorizador", c =>
		{
			var o = Solicitud(c.I("empresaSolicitud"), c.I("centroSolicitud"), c.I("numSolicitud"));
			var a = o?.Autorizadores.FirstOrDefault(a => string.Equals(a.Usuario, c.Q("usuario"), StringComparison.OrdinalIgnoreCase));
			if (a == null)
				return "KO-No eres autorizador de esta solicitud.";
			// The app sends a pending decision as "p".
			var estado = c.Q("estado").ToUpperInvariant();
			if (estado != "A" && estado != "R" && estado != "P")
				return "KO-Estado desconocido.";
			(a.Estado, a.Notas, a.Compartir, a.FechaAutorizacion) = (estado, c.Q("observaciones"), c.B("compartir"), Api.Fecha(DateTime.Today));
			Estado(o);
			return "OK";
		});
		foreach (var (ruta, ambito) in new[] { ("Justificantes", "JUSTIFICANTE"), ("DocuCambioIBAN", "IBAN") })
			Get(app, R + "Get" + ruta, c => S.Documentos.Where(d => d.Ambito == ambito && d.Empresa == c.I("Empresa") && d.Centro == c.I("Sucursal") && d.Solicitud == c.I("Solicitud")).Select(d => (Documento)Copia<Documento>(d)).ToList());
		Post<List<Documento>>(app, R + "PostUpdateJustificantes", (c, docs) => Adjuntos(c, docs, "JUSTIFICANTE"));
		Post<List<Documento>>(app, R + "PostInsertDocuCambioIBAN", (c, docs) => Adjuntos(c, docs, "IBAN"));
		Get(app, R + "GetTipoDiasVacacionesConvenio", c => ContratoDe(c) is ContratoSeed x ? x.TipoDiasVacaciones : "KO-No existe el contrato.");
		Get(app, R + "GetTotalesVacaciones", c =>
		{
			var x = ContratoDe(c);
			if (x == null)
				return Array.Empty<int>();
			var año = S.Solicitudes.Where(s => s.Contrato == x.Contrato && s.Trabajador == x.Trabajador && s.TipoSolicitud == "V" && (s.Ejercicio ?? s.FechaInicio?.Year) == c.I("Ejercicio")).ToList();
			int disfrutados = año.Where(s => s.Estado == "A").Sum(s => s.Dias ?? 0), pendientes = año.Where(s => s.Estado == "P").Sum(s => s.Dias ?? 0);
			return new[] { x.DiasVacaciones, disfrutados, pendientes, x.DiasVacaciones - disfrutados - pendientes };
		});
		Get(app, R + "GetTiposNotificacion", c =>
		{
			var u = S.CuentaTrabajador(c.I("Empresa"), c.I("Trabajador"));
			var candi = u == null ? null : S.Candi(u.Empresa, u.Candidato);
			return u == null ? "KO-No existe el trabajador." : string.Join(";", new[] { candi?.Email != null ? "EMAIL" : null, candi?.TelefMovil != null ? "SMS" : null, u.RecibeNotificaciones ? "APP" : null }.Where(t => t != null));
		});
		Get(app, R + "GetEsUltimoAutorizador", c =>
		{
			var o = Solicitud(c.I("EmpresaSolicitud"), c.I("CentroSolicitud"), c.I("NumSolicitud"));
			if (o == null)
				return "KO-No existe la solicitud.";
			var pendientes = o.Autorizadores.Where(a => a.Estado != "A").ToList();
			return pendientes.Count == 1 && string.Equals(pendientes[0].Usuario, c.Q("Usuario"), StringComparison.OrdinalIgnoreCase) ? "S" : "N";
		});
		Get(app, R + "GetUsuarioAutorizadorNET4", c =>
		{
			var u = Autorizadores(c.I("BBDD"), c.I("Empresa")).FirstOrDefault(u => u.Candidato.ToString() == c.Q("codigousuario"));
			return u == null ? "KO-El usuario no es autorizador." : u.Usuario;
		});
		Get(app, R + "GetEmpresasConPermiso", c => S.Config.Where(k => k.BBDD == c.I("BBDD") && EsAutorizador(c, k.Empresa)).Select(k => new ClaseGenerica(k.Empresa, k.Nombre)).ToList());
		Get(app, R + "GetCentrosConPermiso", c => EsAutorizador(c, c.I("empresa")) ? S.Conf(c.I("BBDD"), c.I("empresa")).Centros : new List<ClaseGenerica>());
		Get(app, R + "GetDatosContrato", c =>
		{
			var x = S.Contratos.FirstOrDefault(x => x.Empresa == c.I("empresa") && x.CentroxContra == c.I("centro") && x.Contrato == c.I("contrato") && x.Trabajador == c.I("trabajador"));
			var u = x == null ? null : S.CuentaTrabajador(x.Empresa, x.Trabajador);
			var candi = u == null ? null : S.Candi(u.Empresa, u.Candidato);
			return x == null ? new Contrato("KO-No existe el contrato.") : new Contrato
			{
				EstadoCto = x.FechaFinReal == null || x.FechaFinReal >= DateTime.Today ? "Activo" : "Finalizado", TipoCto = x.TipoCto, FechaInicio = Api.Fecha(x.FechaInicio),
				FechaFinReal = x.FechaFinReal == null ? "" : Api.Fecha(x.FechaFinReal.Value), FechaFinPrevista = "", FechaFinObligatoria = "", CausaBaja = "", Puesto = x.Puesto,
				NivelSalarial = x.NivelSalarial, CorreoTrabajador = candi?.Email, TelefonoTrabajador = candi?.TelefMovil,
			};
		});
		Get(app, R + "GetDatosAutorizadores", c => Solicitud(c.I("empresa"), c.I("centro"), c.I("solicitud"))?.Autorizadores ?? new List<AutorizadorVacaciones> { new() { Mensaje = "KO-No existe la solicitud." } });
		Get(app, R + "GetAnhoFinContrato", c => S.Contratos.FirstOrDefault(x => x.Empresa == c.I("empresa") && x.CentroxContra == c.I("centro") && x.Contrato == c.I("contrato")) is ContratoSeed x
			? x.FechaFinReal?.Year.ToString() ?? "" : "KO-No existe el contrato.");
	}

	ContratoSeed ContratoDe(HttpContext c) => S.Contratos.FirstOrDefault(x => x.Empresa == c.I("Empresa") && x.CentroxContra == c.I("Sucursal") && x.Contrato == c.I("Contrato"));

	string Adjuntos(HttpContext c, List<Documento> docs, string ambito)
	{
		var o = Solicitud(c.I("Empresa"), c.I("Sucursal"), c.I("Solicitud"));
		if (o == null)
			return "KO-No existe la solicitud.";
		S.Documentos.RemoveAll(d => d.Ambito == ambito && d.Solicitud == o.NumSolicitud);
		foreach (var d in docs ?? new())
		{
			var nuevo = Newtonsoft.Json.JsonConvert.DeserializeObject<DocSeed>(Newtonsoft.Json.JsonConvert.SerializeObject(d));
			nuevo.Ambito = ambito;
			nuevo.Empresa = o.Empresa;
			nuevo.Centro = o.Centro;
			nuevo.Solicitud = o.NumSolicitud;
			nuevo.CodTrabajador = o.Trabajador;
			nuevo.Archivo ??= d.Bytes == null ? null : Convert.ToBase64String(d.Bytes);
			S.Documentos.Add(nuevo);
		}
		return "OK";
	}
}
