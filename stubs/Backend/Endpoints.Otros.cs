// Backend stand-in: work calendar, job offers, notifications and chats, videos and production reports.
using SkiaSharp;
using EvvoVan.Models;
using EvvoVan.Models.CustomModels;

namespace EvvoVan.Backend;

public partial class Endpoints
{
	MapaOfertas Mapa(int bbdd, int empresa)
	{
		var ofertas = S.Ofertas.Where(o => o.BBDD == bbdd && o.Empresa == empresa && !o.EsOfertaPrivada).ToList();
		return new MapaOfertas
		{
			Ofertas = ofertas.Count, OfertasHoy = ofertas.Count(o => o.Publicada.Date == DateTime.Today),
			Mapa = Png(ofertas.GroupBy(o => o.Provincia).Select(g => g.Count()).ToList()),
		};
	}

	/// <summary>
	/// The map renderer is not rebuilt: a grey PNG placeholder in Base64, with one dark bar a
	/// province, its height in proportion to its offers, the province with the most filling the height.
	/// </summary>
	static string Png(List<int> barras)
	{
		int ancho = Math.Max(1, barras.Count) * 20, alto = 100, max = barras.DefaultIfEmpty(1).Max();
		using var mapa = new SKBitmap(ancho, alto);
		using (var lienzo = new SKCanvas(mapa))
		using (var tinta = new SKPaint { Color = new SKColor(0x40, 0x40, 0x40) })
		{
			lienzo.Clear(new SKColor(0xE0, 0xE0, 0xE0));
			for (int i = 0; i < barras.Count; i++)
				lienzo.DrawRect(i * 20 + 4, alto - barras[i] * alto / max, 16, barras[i] * alto / max, tinta);
		}
		using var png = mapa.Encode(SKEncodedImageFormat.Png, 100);
		return Convert.ToBase64String(png.ToArray());
	}

	CardDataModel Tarjeta(OfertaSeed o, long candidato)
	{
		var v = Copia<CardDataModel>(o);
		var i = S.Inscripciones.FirstOrDefault(i => i.BBDD == o.BBDD && i.Empresa == o.Empresa && i.Centro == o.Centro && i.Oferta == o.Oferta && i.Candidato == candidato);
		v.FechaPublicacion = Api.Fecha(o.Publicada);
		v.Id = $"{o.BBDD}-{o.Empresa}-{o.Centro}-{o.Oferta}";
		v.EstaApuntado = i != null;
		v.FechaInscripcion = i == null ? null : Api.Fecha(i.Fecha);
		v.Mensaje = null;
		return v;
	}

	IEnumerable<OfertaSeed> Ofertas(HttpContext c) => S.Ofertas.Where(o => (c.Q("BBDD") == "" || o.BBDD == c.I("BBDD")) && (c.Q("Empresa") == "" || o.Empresa == c.I("Empresa"))
		&& EnRango(o.Publicada, c)).OrderByDescending(o => o.Publicada);

	string Inscribir(HttpContext c, bool alta)
	{
		var o = S.Ofertas.FirstOrDefault(o => o.BBDD == c.I("BBDD") && o.Empresa == c.I("Empresa") && o.Centro == c.I("Centro") && o.Oferta == c.I("Oferta"));
		if (o == null)
			return "KO-La oferta no existe.";
		if (c.Yo().Candidato != c.L("Candidato"))
			return "KO-El candidato no corresponde a la sesión iniciada.";
		var i = S.Inscripciones.FirstOrDefault(i => i.BBDD == o.BBDD && i.Empresa == o.Empresa && i.Centro == o.Centro && i.Oferta == o.Oferta && i.Candidato == c.L("Candidato"));
		if (alta && i != null)
			return "KO-Ya estás inscrito en esta oferta.";
		if (!alta && i == null)
			return "KO-No estás inscrito en esta oferta.";
		if (alta)
			S.Inscripciones.Add(new Inscripcion { BBDD = o.BBDD, Empresa = o.Empresa, Centro = o.Centro, Oferta = o.Oferta, Candidato = c.L("Candidato"), Fecha = DateTime.Now });
		else
			S.Inscripciones.Remove(i);
		return "OK";
	}

	static Video VistaVideo(VideoSeed v, VideoVisto visto) => new()
	{
		ID = v.ID, Titulo = v.Titulo, Descripcion = v.Descripcion, Enlace = v.Enlace, URLEnlace = v.URLEnlace, Miniatura = v.Miniatura, Estado = visto == null ? "P" : "V",
		FechaVisualizado = visto?.Fecha, TextoVisualizado = visto == null ? "Pendiente de visualizar" : $"Visualizado el {visto.Fecha:dd/MM/yyyy HH:mm}",
	};

	ProduccionSeed ProduccionEn(HttpContext c) => S.Produccion.FirstOrDefault(p => p.Empresa == c.I("Empresa") && p.Centro == c.I("Centro") && p.Cliente == c.I("Cliente") && p.CentroCliente == c.I("CentroCliente"));

	TrabajadorCuadrante Detalle(ProduccionSeed p, TrabajadorCuadrante t, DateTime fecha)
	{
		var guardado = p.Detalles.FirstOrDefault(d => d.Trabajador == t.Trabajador && d.Fecha.Date == fecha.Date);
		if (guardado != null)
			return Copia(guardado);
		var d = Copia(t);
		d.Fecha = fecha.Date;
		d.Cuadrante = p.Cuadrante;
		d.Presencias = Copia(p.Presencias);
		d.Ausencias = Copia(p.Ausencias);
		d.ComboAusencias = new[] { new Concepto { Codigo = -1, Nombre = "-- Sin ausencia --" } }.Concat(Copia(p.Ausencias)).ToList();
		d.ConceptosLineaProduccion = Copia(p.Lineas);
		return d;
	}

	void MapOtros(WebApplication app)
	{
		Get(app, "api/calendario/getdias", c =>
		{
			var desde = new DateTime(c.I("anho", DateTime.Today.Year), Math.Clamp(c.I("mes", 1), 1, 12), 1);
			return new Doble(S.Dias(c.I("empresa"), c.I("trabajador"), desde, desde.AddMonths(1).AddDays(-1)));
		});
		Get(app, "api/calendario/GetDia", c =>
		{
			if (!DateTime.TryParse($"{c.Q("Dia")}/{c.Q("Mes")}/{c.Q("Anho")}", Store.Es, System.Globalization.DateTimeStyles.None, out var dia))
				return new List<Calendario> { new() { Mensaje = "KO-La fecha no es válida." } };
			return S.Dias(c.I("Empresa"), c.I("Trabajador"), dia, dia);
		});
		Get(app, "api/calendario/GetNumAsignaCuadrante", c => S.Produccion.Count(p => p.Empresa == c.I("Empresa") && p.Trabajadores.Any(t => t.Trabajador == c.I("Trabajador"))));
		Get(app, "api/calendario/GetCalendario", c => c.F("FechaDesde") is DateTime d && c.F("FechaHasta") is DateTime h
			? S.Dias(c.I("Empresa"), c.I("Trabajador"), d, h) : new List<Calendario> { new() { Mensaje = "KO-Las fechas del calendario no son válidas." } });

		Get(app, "api/Ofertas/GetOfertas", c => Ofertas(c).Where(o => !o.EsOfertaPrivada).Select(o => Tarjeta(o, c.L("Candidato", -1))).ToList());
		Get(app, "api/Ofertas/GetMisOfertas", c => Ofertas(c).Select(o => Tarjeta(o, c.L("Candidato"))).Where(t => t.EstaApuntado).ToList());
		Post(app, "api/ofertas/PostInsertarInscripcion", c => Inscribir(c, true));
		Post(app, "api/ofertas/PostEliminarInscripcion", c => Inscribir(c, false));
		Get(app, "api/Ofertas/GetMapaOfertas", c => Mapa(c.I("BBDD"), c.I("Empresa")));

		Post<SMS>(app, "api/Notificaciones/addsms", (c, m) =>
		{
			if (m == null || string.IsNullOrWhiteSpace(m.TextoExtendido ?? m.Texto))
				return "KO-¡Escribe un mensaje!";
			if (m.Codigo != c.Yo().Candidato)
				return "KO-El mensaje no corresponde a la sesión iniciada.";
			if (!S.Mensajes.Any(x => x.Empresa == m.Empresa && x.Codigo == m.Codigo && x.CodigoConversacion == m.CodigoConversacion))
				m.CodigoConversacion = S.Mensajes.Select(x => x.CodigoConversacion).DefaultIfEmpty().Max() + 1;
			m.Emisor = "TRABAJADOR";
			m.Estado = "E";
			m.Fecha = m.FechaEstado = DateTime.Now;
			m.NumPendientes = "0";
			S.Mensajes.Add(m);
			return "OK";
		});
		Post<SMS>(app, "api/Notificaciones/updatesms", (c, m) =>
		{
			var chat = S.Mensajes.Where(x => m != null && x.Empresa == m.Empresa && x.Codigo == m.Codigo && x.CodigoConversacion == m.CodigoConversacion && x.Emisor == "EMPRESA").ToList();
			if (chat.Count == 0)
				return "KO-No existe la conversación.";
			foreach (var x in chat.Where(x => x.Estado != m.Estado))
			{
				x.Estado = m.Estado;
				x.FechaEstado = m.FechaEstado == default ? DateTime.Now : m.FechaEstado;
			}
			return "OK";
		});
		Get(app, "api/Notificaciones/sms", c => S.Mensajes.Where(x => x.Empresa == c.I("empresa") && x.Codigo == c.L("codigo") && x.CodigoConversacion == c.L("codigoconversacion"))
			.OrderBy(x => x.Fecha).ToList());
		Get(app, "api/Notificaciones/chats", c => S.Mensajes.Where(x => x.Empresa == c.I("empresa") && x.Codigo == c.L("codigo")).GroupBy(x => x.CodigoConversacion).Select(g =>
		{
			var ultimo = Copia(g.MaxBy(x => x.Fecha));
			ultimo.NumPendientes = g.Count(x => x.Emisor == "EMPRESA" && x.Estado != "L").ToString();
			ultimo.Estado = ultimo.NumPendientes != "0" ? "E" : ultimo.Estado;
			ultimo.Emisor = ultimo.NumPendientes != "0" ? "EMPRESA" : ultimo.Emisor;
			return ultimo;
		}).Where(x => (c.Q("tipo") != "E" || x.NumPendientes != "0") && Api.EnRango(x.Fecha, c.F("fechadesde"), c.F("fechahasta")))
			.OrderByDescending(x => x.Fecha).ToList());

		Get(app, "api/Videos/GetVideos", c => S.Videos.Where(v => v.Empresa == c.I("empresa")).Select(v => VistaVideo(v, S.VideosVistos.FirstOrDefault(w => w.ID == v.ID && w.Trabajador == c.I("trabajador"))))
			.Where(v => c.Q("estado") == "2" || (c.Q("estado") == "0") == (v.Estado == "V")).ToList());
		Post(app, "api/videos/PostActualizarVideo", c =>
		{
			if (!S.Videos.Any(v => v.ID == c.I("id")))
				return "KO-No existe el vídeo.";
			if (S.VideosVistos.Any(w => w.ID == c.I("id") && w.Trabajador == c.I("trabajador")))
				return "KO-El vídeo ya estaba visualizado.";
			S.VideosVistos.Add(new VideoVisto { ID = c.I("id"), Trabajador = c.I("trabajador"), Usuario = c.Q("usuario"), IP = c.Q("IP"), Fecha = c.F("fecha") ?? DateTime.Now });
			return "OK";
		});

		Get(app, "api/partesproduccion/GetCentros", c => S.Produccion.Where(p => p.Empresa == c.I("Empresa") && (p.Responsable == c.I("Trabajador") || p.Trabajadores.Any(t => t.Trabajador == c.I("Trabajador"))))
			.Select(p => new CentroCliente(p.Empresa, p.Centro, p.NombreCentro, p.Cliente, p.NombreCliente, p.CentroCliente, p.NombreCentroCliente)).ToList());
		Get(app, "api/partesproduccion/GetCabeceraParte", c =>
		{
			var p = ProduccionEn(c);
			if (p == null)
				return new CabeceraParteProduccion("KO-No hay parte de producción para ese centro.");
			return new CabeceraParteProduccion
			{
				Titulo = $"Parte de producción {p.NombreCentroCliente}", Cliente = p.Cliente, NombreCliente = p.NombreCliente, CentroCliente = p.CentroCliente, NombreCentroCliente = p.NombreCentroCliente,
				Responsable = p.Responsable, NombreResponsable = p.NombreResponsable, Cuadrante = p.Cuadrante, Linea = p.Linea, Fecha = DateTime.Today,
				DiaCerrado = p.DiasCerrados.Contains(DateTime.Today), TrabajadorGrabaProduccion = p.TrabajadorGrabaProduccion && p.Responsable != c.I("Trabajador"),
			};
		});
		Get(app, "api/partesproduccion/GetTrabajadoresConCuadrante", c =>
		{
			var p = ProduccionEn(c);
			var fecha = c.F("Fecha") ?? DateTime.Today;
			if (p == null)
				return new List<TrabajadorCuadrante> { new("KO-No hay parte de producción para ese centro.") };
			return p.Trabajadores.Where(t => !c.B("TrabajadorGrabaProduccion") || t.Trabajador == c.I("Trabajador")).Select(t =>
			{
				var d = Detalle(p, t, fecha);
				d.Presencias = d.Ausencias = d.ComboAusencias = null;
				d.ConceptosLineaProduccion = null;
				return d;
			}).ToList();
		});
		Post<TrabajadorCuadrante>(app, "api/partesproduccion/GetDetalleTrabajador", (c, t) =>
		{
			var p = ProduccionEn(c);
			var modelo = p?.Trabajadores.FirstOrDefault(x => x.Trabajador == t?.Trabajador);
			if (modelo == null)
				return new TrabajadorCuadrante("KO-El trabajador no está en el cuadrante.");
			return Detalle(p, modelo, c.F("Fecha") ?? DateTime.Today);
		});
		Post<TrabajadorCuadrante>(app, "api/partesproduccion/UpdateDetalleTrabajador", (c, t) =>
		{
			var p = ProduccionEn(c);
			var fecha = c.F("Fecha") ?? DateTime.Today;
			if (p == null || t == null || !p.Trabajadores.Any(x => x.Trabajador == t.Trabajador))
				return "KO-El trabajador no está en el cuadrante.";
			if (p.DiasCerrados.Contains(fecha.Date))
				return "KO-El día ya está cerrado y no se puede modificar.";
			if (new[] { t.Presencias, t.Ausencias }.Where(l => l != null).SelectMany(l => l).Append(t.ConceptoAusencia10).Append(t.ConceptoAusencia11).Any(x => x != null && x.Cantidad < 0))
				return "KO-Las cantidades no pueden ser negativas.";
			t.Fecha = fecha.Date;
			t.TotalHorasPresencia = t.Presencias?.Sum(x => x.Cantidad) ?? 0;
			t.TotalHorasAusencia = (t.Ausencias?.Sum(x => x.Cantidad) ?? 0) + (t.ConceptoAusencia10?.Codigo > 0 ? t.ConceptoAusencia10.Cantidad : 0) + (t.ConceptoAusencia11?.Codigo > 0 ? t.ConceptoAusencia11.Cantidad : 0);
			t.TotalHorasProduccion = t.ConceptosLineaProduccion?.Sum(x => x.Concepto?.Cantidad ?? 0) ?? 0;
			t.ComboAusencias = Detalle(p, p.Trabajadores.First(x => x.Trabajador == t.Trabajador), fecha).ComboAusencias;
			t.Mensaje = null;
			p.Detalles.RemoveAll(d => d.Trabajador == t.Trabajador && d.Fecha.Date == fecha.Date);
			p.Detalles.Add(t);
			return "OK";
		});
		Post(app, "api/partesproduccion/PostCerrarDia", c =>
		{
			var p = ProduccionEn(c);
			var fecha = (c.F("Fecha") ?? DateTime.Today).Date;
			if (p == null)
				return "KO-No hay parte de producción para ese centro.";
			if (p.Responsable != c.I("Trabajador"))
				return "KO-Solo el responsable puede cerrar el día.";
			if (p.DiasCerrados.Contains(fecha))
				return "KO-El día ya está cerrado.";
			p.DiasCerrados.Add(fecha);
			return "OK";
		});
	}
}
