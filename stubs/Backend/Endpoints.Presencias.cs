// Backend stand-in: time and attendance (api/presencias): contracts, clock-ins, work reports, discrepancies, attendance records and their validation.
using EvvoVan.Models;

namespace EvvoVan.Backend;

public partial class Endpoints
{
	IEnumerable<ContratoSeed> Contratos(int empresa, int trabajador) =>
		S.Contratos.Where(x => x.Empresa == empresa && x.Trabajador == trabajador && trabajador > 0 && x.FechaInicio.Date <= DateTime.Today && (x.FechaFinReal == null || x.FechaFinReal >= DateTime.Today));

	static ContratoActivo VistaContrato(ContratoSeed x)
	{
		var v = Copia<ContratoActivo>(x);
		v.HayFechaFinReal = x.FechaFinReal != null;
		v.Mensaje = null;
		return v;
	}

	ContratoSeed ContratoEn(HttpContext c, int trabajador) =>
		S.Contratos.FirstOrDefault(x => x.Empresa == c.I("Empresa") && x.CentroxContra == c.I("Centro") && x.Cliente == c.I("Cliente") && x.CentroCliente == c.I("CentroCliente")
			&& (trabajador <= 0 || x.Trabajador == trabajador));

	static bool Es(int valor, int filtro) => filtro <= 0 || valor == filtro;

	string TextoRegistro(int empresa, int trabajador, bool hayFichajes, bool hayPartes)
	{
		var ultimo = S.Fichajes.Where(f => f.Empresa == empresa && f.Trabajador == trabajador && trabajador > 0).MaxBy(f => f.FechaHora);
		if (hayFichajes && ultimo != null)
			return $"{Api.Fecha(ultimo.FechaHora)};{ultimo.FechaHora:HH:mm};{ultimo.Tipo};{ultimo.Incidencia};{ultimo.Direccion}";
		var hoy = S.Partes.Where(p => p.Empresa == empresa && p.Trabajador == trabajador && trabajador > 0 && p.FechaParte.Date == DateTime.Today).ToList();
		if (!hayFichajes && hayPartes && hoy.Count > 0)
			return hoy.Sum(p => p.TotalHorasPresencia).ToString("0.##", Store.Es) + ";" + hoy.Count;
		return "-- No disponible --";
	}

	/// <summary>The clock-ins of one day at one centre, paired into up to four entries and exits.</summary>
	Discrepancia Marcado(int empresa, int centro, int cliente, int cencli, int trabajador, DateTime fecha)
	{
		var dia = S.Fichajes.Where(f => f.Empresa == empresa && f.Centro == centro && f.Cliente == cliente && f.CentroCliente == cencli && f.Trabajador == trabajador && f.FechaHora.Date == fecha.Date)
			.OrderBy(f => f.FechaHora).ToList();
		var d = new Discrepancia();
		var entradas = dia.Where(f => f.Tipo == "E").Select(f => (TimeSpan?)f.FechaHora.TimeOfDay).ToList();
		var salidas = dia.Where(f => f.Tipo == "S").Select(f => (TimeSpan?)f.FechaHora.TimeOfDay).ToList();
		(d.Entrada1, d.Salida1, d.Entrada2, d.Salida2) = (entradas.ElementAtOrDefault(0), salidas.ElementAtOrDefault(0), entradas.ElementAtOrDefault(1), salidas.ElementAtOrDefault(1));
		(d.Entrada3, d.Salida3, d.Entrada4, d.Salida4) = (entradas.ElementAtOrDefault(2), salidas.ElementAtOrDefault(2), entradas.ElementAtOrDefault(3), salidas.ElementAtOrDefault(3));
		double horas = Enumerable.Range(0, 4).Sum(i => entradas.ElementAtOrDefault(i) is TimeSpan e && salidas.ElementAtOrDefault(i) is TimeSpan s && s > e ? (s - e).TotalHours : 0);
		d.Conceptos.Add(new Concepto { Codigo = 0, Nombre = "Horas fichadas", Cantidad = Math.Round(horas, 2) });
		return d;
	}

	static TimeSpan?[] Horas(Parte p) => new[] { p.Entrada1, p.Salida1, p.Entrada2, p.Salida2, p.Entrada3, p.Salida3, p.Entrada4, p.Salida4 };

	static TimeSpan?[] Horas(Discrepancia d) => new[] { d.Entrada1, d.Salida1, d.Entrada2, d.Salida2, d.Entrada3, d.Salida3, d.Entrada4, d.Salida4 };

	static string Minuto(TimeSpan? t) => t == null ? "" : ((int)t.Value.TotalMinutes).ToString();

	/// <summary>Checks the times of a work report and fills its totals and discrepancy; "" when valid.</summary>
	string Completar(ParteGuardado p, ContratoSeed contrato)
	{
		var horas = Horas(p);
		if (!p.PorConceptos)
		{
			if (p.Entrada1 == null || p.Salida1 == null)
			{
				if (!contrato.PermiteSinPresencias)
					return "KO-Entrada 1 y Salida 1 son obligatorias.";
			}
			TimeSpan? anterior = null;
			for (int i = 0; i < 8; i += 2)
			{
				if (horas[i] == null && horas[i + 1] == null)
					continue;
				if (horas[i] == null || horas[i + 1] == null || horas[i + 1] <= horas[i])
					return $"KO-La salida {i / 2 + 1} debe ser posterior a la entrada {i / 2 + 1}.";
				if (anterior != null && horas[i] < anterior)
					return $"KO-La entrada {i / 2 + 1} debe ser posterior a la salida {i / 2}.";
				anterior = horas[i + 1];
			}
			p.TotalHorasPresencia = Math.Round(Enumerable.Range(0, 4).Sum(i => horas[2 * i] is TimeSpan e && horas[2 * i + 1] is TimeSpan s ? (s - e).TotalHours : 0), 2);
		}
		else
		{
			if (p.Conceptos == null || !p.Conceptos.Any(x => x.Cantidad > 0))
				return "KO-Indica la cantidad de al menos un concepto.";
			p.TotalHorasPresencia = p.Conceptos.Where(x => TipoConcepto(p.Empresa, x.Codigo) == "P").Sum(x => x.Cantidad);
		}
		if (p.FechaParte.Date > DateTime.Today || p.FechaParte.Date < contrato.FechaInicio.Date)
			return "KO-La fecha del parte está fuera del contrato o es futura.";
		var marcado = Marcado(p.Empresa, p.Centro, p.Cliente, p.CentroCliente, p.Trabajador, p.FechaParte);
		bool hayFichajes = Horas(marcado).Any(h => h != null);
		p.HayDiscrepancia = hayFichajes && !p.PorConceptos && !Horas(marcado).Select(Minuto).SequenceEqual(horas.Select(Minuto));
		p.Discrepancia = p.HayDiscrepancia ? marcado : null;
		p.HayHora2 = p.Entrada2 != null;
		p.HayHora3 = p.Entrada3 != null;
		p.HayHora4 = p.Entrada4 != null;
		p.HayOtrosConceptos = p.OtrosConceptos?.Any(x => x.Cantidad > 0) == true;
		p.NombreCliente = contrato.NombreCliente;
		p.NombreCentroCliente = contrato.NombreCentroCliente;
		p.Mensaje = null;
		return "";
	}

	string TipoConcepto(int empresa, int codigo) => S.Conceptos.FirstOrDefault(x => x.Empresa == empresa && x.Codigo == codigo)?.Tipo;

	List<Concepto> Catalogo(int empresa, int cliente, Func<ConceptoSeed, bool> tipo, List<Concepto> cantidades = null) =>
		S.Conceptos.Where(x => x.Empresa == empresa && (x.Cliente == 0 || x.Cliente == cliente) && tipo(x)).Select(x => new Concepto
		{
			Columna = x.Columna, Codigo = x.Codigo, Nombre = x.Nombre, OmiteEnPartes = x.OmiteEnPartes, Cantidad = cantidades?.FirstOrDefault(q => q.Codigo == x.Codigo)?.Cantidad ?? 0,
		}).ToList();

	string GuardarParte(HttpContext c, ParteGuardado p, bool porConceptos)
	{
		if (p == null)
			return "KO-Faltan los datos del parte.";
		var modo = c.Q("Modo");
		var existente = S.Partes.FirstOrDefault(x => x.Codigo == p.Codigo && x.Trabajador == p.Trabajador && x.PorConceptos == porConceptos);
		if (modo != "I" && existente == null)
			return "KO-No existe el parte.";
		if (modo != "I" && existente.Procesado == "S")
			return "KO-El parte ya ha sido procesado y no se puede cambiar.";
		if (modo == "E")
		{
			S.Partes.Remove(existente);
			return "OK";
		}
		if (modo != "I" && modo != "M")
			return "KO-Modo de grabación desconocido.";
		var contrato = S.Contratos.FirstOrDefault(x => x.Empresa == p.Empresa && x.Trabajador == p.Trabajador && x.Cliente == p.Cliente && x.CentroCliente == p.CentroCliente
			&& (p.Contrato == 0 || x.Contrato == p.Contrato));
		if (contrato == null)
			return "KO-No tienes contrato en ese centro.";
		p.PorConceptos = porConceptos;
		var error = Completar(p, contrato);
		if (error != "")
			return error;
		if (S.Partes.Any(x => x != existente && x.Trabajador == p.Trabajador && x.Cliente == p.Cliente && x.CentroCliente == p.CentroCliente && x.FechaParte.Date == p.FechaParte.Date
			&& x.PorConceptos == porConceptos && (!porConceptos || x.CPD == p.CPD)))
			return "KO-Ya existe un parte para ese día.";
		p.Contrato = contrato.Contrato;
		p.Usuario = c.Q("Usuario");
		p.FechaGrabacion = DateTime.Now;
		p.Origen = "APP";
		p.Traspasado = "N";
		p.Procesado = "N";
		if (existente != null)
		{
			p.Codigo = existente.Codigo;
			p.Incidencias = existente.Incidencias;
			S.Partes.Remove(existente);
		}
		else
			p.Codigo = S.Partes.Select(x => x.Codigo).DefaultIfEmpty().Max() + 1;
		S.Partes.Add(p);
		return "OK";
	}

	static Parte VistaParte(ParteGuardado p)
	{
		var v = Copia<Parte>(p);
		v.Mensaje = null;
		return v;
	}

	void MapPresencias(WebApplication app)
	{
		Get(app, "api/presencias/GetSeleccionContrato", c => Contratos(c.I("Empresa"), c.I("Trabajador")).Select(VistaContrato).ToList());
		Get(app, "api/presencias/GetInfoFichajeXCliente", c =>
		{
			var x = ContratoEn(c, c.I("Trabajador"));
			if (x == null)
				return new InfoFichaje("KO-No se encuentra el centro de trabajo.");
			var ultimo = S.Fichajes.Where(f => f.Empresa == x.Empresa && f.Trabajador == x.Trabajador && f.Cliente == x.Cliente && f.CentroCliente == x.CentroCliente).MaxBy(f => f.FechaHora);
			if (c.B("SoloFechaHora"))
				return new InfoFichaje { FechaServidor = DateTime.Now };
			return new InfoFichaje(x.Bloqueado, DateTime.Now, new Geolocalizacion(x.Latitud, x.Longitud), x.Metros,
				ultimo == null ? "-- No disponible --" : $"{Api.Fecha(ultimo.FechaHora)};{ultimo.FechaHora:HH:mm};{ultimo.Tipo};{ultimo.Incidencia};{ultimo.Direccion}",
				x.Incidencias, $"Debes estar a menos de {x.Metros} metros de {x.Direccion} para fichar.");
		});
		Post(app, "api/Presencias/PostFichajeXCliente", c =>
		{
			var x = ContratoEn(c, c.I("Trabajador"));
			var tipo = c.Q("TipoFichaje");
			if (x == null)
				return "KO-No se encuentra el centro de trabajo.";
			if (x.Bloqueado)
				return "KO-No se permite el fichaje. Contacta con tu delegación.";
			if (!new[] { "E", "S", "I", "F" }.Contains(tipo))
				return "KO-Tipo de fichaje desconocido.";
			var ultimo = S.Fichajes.Where(f => f.Trabajador == x.Trabajador && f.Empresa == x.Empresa && (f.Tipo == "E" || f.Tipo == "S")).MaxBy(f => f.FechaHora);
			if (tipo == "E" && ultimo?.Tipo == "E" && ultimo.FechaHora.Date == DateTime.Today)
				return "KO-Ya has registrado una entrada, registra antes la salida.";
			if (tipo == "S" && (ultimo == null || ultimo.Tipo == "S" || ultimo.FechaHora.Date != DateTime.Today))
				return "KO-No has registrado la entrada de hoy.";
			var incidencia = c.I("Incidencia") > 0 ? x.Incidencias.FirstOrDefault(i => i.Codigo == c.I("Incidencia"))?.Nombre : null;
			if (c.I("Incidencia") > 0 && incidencia == null)
				return "KO-La incidencia no existe.";
			S.Fichajes.Add(new Fichaje
			{
				Empresa = x.Empresa, Centro = x.CentroxContra, Cliente = x.Cliente, CentroCliente = x.CentroCliente, Trabajador = x.Trabajador, FechaHora = DateTime.Now, Tipo = tipo,
				Incidencia = incidencia, Latitud = c.Dbl("Latitud"), Longitud = c.Dbl("Longitud"), Direccion = c.Q("Direccion"), IP = c.Q("IP"), InfoMovil = c.Q("InfoMovil"),
			});
			return "OK";
		});
		Get(app, "api/Presencias/GetTipoConcepto", c => TipoConcepto(c.I("Empresa"), c.I("Concepto")) ?? "KO-No existe el concepto.");
		Get(app, "api/presencias/GetClientesConPartes", c => Contratos(c.I("Empresa"), c.I("Trabajador")).DistinctBy(x => x.Cliente)
			.Select(x => new Cliente(x.Empresa, x.CentroxContra, x.Cliente, x.NombreCliente)).ToList());
		Get(app, "api/presencias/GetCenCliConPartes", c => Contratos(c.I("Empresa"), c.I("Trabajador")).Where(x => Es(x.Cliente, c.I("Cliente"))).DistinctBy(x => (x.Cliente, x.CentroCliente))
			.Select(x => new CentroCliente(x.Empresa, x.CentroxContra, S.Conf(c.Yo().BBDD, x.Empresa).Centros.FirstOrDefault(k => k.Codigo == x.CentroxContra)?.Descripcion, x.Cliente, x.NombreCliente, x.CentroCliente, x.NombreCentroCliente)).ToList());
		foreach (var (ruta, porConceptos) in new[] { ("GetPartes", false), ("GetPartesPorConceptos", true) })
			Get(app, "api/presencias/" + ruta, c => S.Partes.Where(p => p.PorConceptos == porConceptos && p.Empresa == c.I("Empresa") && p.Trabajador == c.I("Trabajador")
				&& Es(p.Centro, c.I("Centro")) && Es(p.Cliente, c.I("Cliente")) && Es(p.CentroCliente, c.I("CentroCliente")) && Es(p.Contrato, c.I("Contrato"))
				&& EnRango(p.FechaParte, c) && (!c.B("SoloDiscrepancias") || p.HayDiscrepancia)).OrderByDescending(p => p.FechaParte).Select(VistaParte).ToList());
		Post<Parte>(app, "api/Presencias/PostIncidenciaParte", (c, p) =>
		{
			if (string.IsNullOrWhiteSpace(c.Q("Mensaje")))
				return "KO-¡Mensaje obligatorio!";
			var x = p == null ? null : S.Partes.FirstOrDefault(y => y.Codigo == p.Codigo && y.Trabajador == p.Trabajador && y.PorConceptos == c.B("UsaPartesPorConceptos"));
			if (x == null)
				return "KO-No existe el parte.";
			x.Incidencias.Add(c.Q("Mensaje"));
			S.Enviar("email", "oficina", $"Incidencia en el parte {x.Codigo} del {Api.Fecha(x.FechaParte)}: {c.Q("Mensaje")}");
			return "OK";
		});
		Post<ParteGuardado>(app, "api/Presencias/PostParte", (c, p) => GuardarParte(c, p, false));
		Post<ParteGuardado>(app, "api/Presencias/PostPartePorConcepto", (c, p) => GuardarParte(c, p, true));
		Get(app, "api/presencias/GetConceptosPresencia", c => Catalogo(c.I("Empresa"), c.I("Cliente"), x => x.Tipo != "O"));
		Get(app, "api/presencias/GetOtrosConceptos", c => Catalogo(c.I("Empresa"), c.I("Cliente"), x => x.Tipo == "O"));
		Get(app, "api/presencias/GetConceptosPartesPorConcepto", c => Catalogo(c.I("Empresa"), c.I("Cliente"), x => x.Tipo != "O"));
		Get(app, "api/presencias/GetConceptosPresenciaXParte", c =>
		{
			var p = S.Partes.FirstOrDefault(x => x.Codigo == c.I("CodParte") && x.Trabajador == c.I("Trabajador") && !x.PorConceptos);
			return p == null ? new List<Concepto> { new() { Mensaje = "KO-No existe el parte." } } : Catalogo(p.Empresa, p.Cliente, x => x.Tipo != "O", p.Conceptos);
		});
		Get(app, "api/presencias/GetOtrosConceptosXParte", c =>
		{
			var p = S.Partes.FirstOrDefault(x => x.Codigo == c.I("CodParte") && !x.PorConceptos);
			return p == null ? new List<Concepto> { new() { Mensaje = "KO-No existe el parte." } } : Catalogo(p.Empresa, p.Cliente, x => x.Tipo == "O", p.OtrosConceptos);
		});
		Get(app, "api/presencias/GetConceptosPorParte", c =>
		{
			var p = S.Partes.FirstOrDefault(x => x.PorConceptos && x.Trabajador == c.I("Trabajador") && x.Contrato == c.I("Contrato") && x.CPD == c.I("CPD") && x.FechaParte.Date == c.F("Fecha"));
			return Catalogo(c.I("Empresa"), c.I("Cliente"), x => x.Tipo != "O", p?.Conceptos);
		});
		Get(app, "api/presencias/GetDiscrepanciaXParte", c =>
		{
			var p = S.Partes.FirstOrDefault(x => x.Codigo == c.I("CodParte") && x.Trabajador == c.I("Trabajador") && !x.PorConceptos);
			return p == null ? new Discrepancia { Mensaje = "KO-No existe el parte." } : Marcado(p.Empresa, p.Centro, p.Cliente, p.CentroCliente, p.Trabajador, p.FechaParte);
		});
		Get(app, "api/presencias/GetDiscrepanciaPartePorConceptos", c => c.F("Fecha") is DateTime f
			? Marcado(c.I("Empresa"), c.I("Centro"), c.I("Cliente"), c.I("CentroCliente"), c.I("Trabajador"), f) : new Discrepancia { Mensaje = "KO-La fecha no es válida." });
		Get(app, "api/Presencias/GetFechaMinimaPartes", c => S.Contratos.FirstOrDefault(x => x.Empresa == c.I("Empresa") && x.Contrato == c.I("Contrato") && x.CentroCliente == c.I("CentroCliente"))
			is ContratoSeed x ? Api.Fecha(x.FechaInicio) : "KO-No se encuentra el contrato.");
		Get(app, "api/Presencias/PermitePortalSinPresencias", c => ContratoEn(c, c.Yo().Trabajador) is ContratoSeed x && x.PermiteSinPresencias ? "OK" : "NO");
		Get(app, "api/presencias/GetCenCliConMarcajes", c => S.Fichajes.Where(f => f.Empresa == c.I("Empresa") && f.Trabajador == c.I("Trabajador") && EnRango(f.FechaHora, c))
			.DistinctBy(f => (f.Centro, f.Cliente, f.CentroCliente)).Select(f =>
			{
				var x = S.Contratos.FirstOrDefault(k => k.Trabajador == f.Trabajador && k.Cliente == f.Cliente && k.CentroCliente == f.CentroCliente);
				return new CentroCliente(f.Empresa, f.Centro, S.Conf(c.Yo().BBDD, f.Empresa).Centros.FirstOrDefault(k => k.Codigo == f.Centro)?.Descripcion, f.Cliente, x?.NombreCliente, f.CentroCliente, x?.NombreCentroCliente);
			}).ToList());
		Get(app, "api/presencias/GetMarcajeFechas", c => S.Fichajes.Where(f => f.Empresa == c.I("Empresa") && f.Centro == c.I("Centro") && f.Cliente == c.I("Cliente")
			&& f.CentroCliente == c.I("CentroCliente") && f.Trabajador == c.I("Trabajador") && EnRango(f.FechaHora, c)).GroupBy(f => f.FechaHora.Date).OrderByDescending(g => g.Key).Select(g =>
			new MarcajeFecha(c.I("Empresa"), c.I("Centro"), c.I("Cliente"), c.I("CentroCliente"), g.Key)
			{
				PrimeraHora = g.Min(f => f.FechaHora).TimeOfDay, UltimaHora = g.Max(f => f.FechaHora).TimeOfDay, MuestraMarcajes = true,
				Marcajes = g.OrderBy(f => f.FechaHora).Select(f => new Marcaje(f.FechaHora, f.Tipo, f.Incidencia ?? (f.Tipo == "S" ? "SALIDA" : "ENTRADA"))).ToList(),
			}).ToList());
		Get(app, "api/Presencias/GetTextoRegistroHoras", c => TextoRegistro(c.I("Empresa"), c.I("Trabajador"), c.B("HayFichajes"), c.B("HayPartes")));

		Get(app, "api/Presencias/GetPresencias", c => S.Presencias.Where(p => p.Empresa == c.I("Empresa") && p.Trabajador == c.I("Trabajador") && (c.I("Estado") != 1 || p.Validado != "S")
			&& (c.F("FechaHasta") == null || p.Mes <= c.F("FechaHasta")) && (c.F("FechaDesde") == null || p.Mes.AddMonths(1) > c.F("FechaDesde")))
			.OrderByDescending(p => p.Mes).Select(p => { var v = Copia<Presencia>(p); v.Mensaje = null; return v; }).ToList());
		Post(app, "api/Presencias/PostPresenciaVisualizada", c =>
		{
			var p = S.Presencias.FirstOrDefault(p => p.Empresa == c.I("Empresa") && p.Sucursal == c.I("Centro") && p.Entidad == c.Q("Entidad") && p.TipoDocumento == c.Q("TipoDocumento") && p.Contador == c.I("Contador"));
			if (p == null)
				return "KO-No se encuentra el registro de jornada.";
			p.Visualizado = "S";
			S.Registro.Add($"Registro de jornada {p.Periodo} visto por {c.Q("Usuario")} desde {c.Q("IP")}");
			return "OK";
		});
		Post<List<Presencia>>(app, "api/Presencias/PostPDFTodasPresencias", (c, lista) =>
		{
			var propias = (lista ?? new()).Select(l => S.Presencias.FirstOrDefault(p => p.Empresa == c.I("Empresa") && p.Entidad == c.Q("Entidad") && p.Contador == l.Contador)).Where(p => p != null).ToList();
			if (propias.Count == 0)
				return "KO-No hay registros de jornada.";
			propias.ForEach(p => p.Visualizado = "S");
			return Pdf.Base64("Registros de jornada", propias.SelectMany(p => LineasJornada(p)).ToArray());
		});
		Post<List<Presencia>>(app, "api/Presencias/PostGenerarEnviarPIN", (c, lista) =>
		{
			var marcadas = lista ?? new();
			if (marcadas.Count == 0)
				return "KO-Es necesario seleccionar algún registro de jornada.";
			if (marcadas.Any(m => S.Presencias.FirstOrDefault(p => p.Empresa == c.I("Empresa") && p.Contador == m.Contador)?.Visualizado != "S"))
				return "KO-Visualiza los registros de jornada antes de validarlos.";
			S.GenerarPin(c.Yo(), "PRESENCIAS");
			return "OK";
		});
		Post<List<Presencia>>(app, "api/Presencias/PostValidarFirmaPresencia", (c, lista) =>
		{
			var u = S.CuentaDe(c.I("Empresa"), c.I("Candidato"));
			if (u == null || u.Trabajador != c.I("Trabajador"))
				return "KO-No existe el trabajador.";
			var error = S.ComprobarPin(u, "PRESENCIAS", c.Q("PinValidacion"), c.Q("ContraseñaCertificado"));
			if (error != "")
				return error;
			var marcadas = (lista ?? new()).Select(m => S.Presencias.FirstOrDefault(p => p.Empresa == c.I("Empresa") && p.Trabajador == u.Trabajador && p.Contador == m.Contador)).ToList();
			if (marcadas.Count == 0 || marcadas.Any(p => p == null))
				return "KO-Es necesario seleccionar algún registro de jornada.";
			marcadas.ForEach(p => p.Validado = "S");
			return "OK";
		});
	}

	IEnumerable<string> LineasJornada(PresenciaSeed p) =>
		new[] { $"Registro de jornada {p.Periodo} - {p.NombreCentroCliente}" }.Concat(S.Fichajes.Where(f => f.Trabajador == p.Trabajador && f.FechaHora.Year == p.Mes.Year && f.FechaHora.Month == p.Mes.Month)
			.OrderBy(f => f.FechaHora).GroupBy(f => f.FechaHora.Date).Select(g => Api.Fecha(g.Key) + ": " + string.Join(", ", g.Select(f => $"{f.Tipo} {f.FechaHora:HH:mm}"))));
}
