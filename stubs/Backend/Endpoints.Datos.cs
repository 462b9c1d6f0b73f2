// Backend stand-in: personal data endpoints (api/datos, api/MisDatos, api/IRPF, api/Contactar): profile, CV, studies, languages, experience, look-ups.
using EvvoVan.Models;
using Newtonsoft.Json;

namespace EvvoVan.Backend;

public partial class Endpoints
{
	List<ClaseGenerica> Lista(string nombre, string de = null) =>
		S.Listas.TryGetValue(nombre, out var l) ? l.Where(x => de == null || x.De == de).Select(x => new ClaseGenerica { Codigo = x.Codigo, Valor = x.Valor, Descripcion = x.Descripcion }).ToList() : new();

	string Desc(string lista, string valor) => S.Listas.TryGetValue(lista, out var l) ? l.FirstOrDefault(x => x.Valor == valor)?.Descripcion : null;

	static T Copia<T>(T x) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(x));

	void MapDatos(WebApplication app)
	{
		foreach (var (ruta, lista) in new[] { ("GetNivelEstudio", "NivelEstudio"), ("GetIdiomas", "Idiomas"), ("GetETT", "ETT"), ("GetAreaFun", "AreaFun"), ("GetSectores", "Sectores"),
			("GetPuestos", "Puestos"), ("GetNivelesExperiencia", "NivelesExperiencia"), ("GetPaises", "Paises"), ("GetNivelesFormativos", "NivelesFormativos"),
			("GetProvincias", "Provincias"), ("GetSiglas", "Siglas") })
			Get(app, "api/datos/" + ruta, c => Lista(lista));
		Get(app, "api/datos/GetTitulacion", c => Lista("Titulacion", c.Q("Nivel")));
		Get(app, "api/datos/GetMunicipios", c => Lista("Municipios", c.Q("CodigoPostal").PadLeft(5, '0')));
		Get(app, "api/datos/GetTipoIdenti", c => Lista("TipoIdenti").Where(t => !c.B("soloNifNie") || t.Codigo == 1 || t.Codigo == 2).ToList());
		Get(app, "api/datos/GetCentros", c => S.Conf(c.I("BBDD"), c.I("Empresa")).Centros);

		Get(app, "api/datos/GetContratosActivos", c => Contratos(c.I("Empresa"), c.I("Trabajador")).Select(VistaContrato).ToList());

		Post<ImagenPerfil>(app, "api/datos/PostActualizarImagen", (c, i) => GuardarImagen(i));
		Post<ImagenPerfil>(app, "api/MisDatos/PostActualizarImagen", (c, i) => GuardarImagen(i));
		Post(app, "api/MisDatos/DeleteImagen", c =>
		{
			var u = S.CuentaDe(c.I("Empresa"), c.L("Candidato"));
			if (u == null || string.IsNullOrEmpty(u.Imagen))
				return "KO-No hay ninguna imagen que eliminar.";
			u.Imagen = u.NombreImagen = null;
			return "OK";
		});

		Get(app, "api/datos/GetEstudiosPorCodigo", c => S.Estudios.Where(e => e.Empresa == c.I("Empresa") && e.Codigo == c.I("Codigo")).OrderByDescending(e => e.FechaIni).ToList());
		Post<Estudio>(app, "api/Datos/PostInsertarCandiEstudios", (c, e) => GuardarEstudio(e, true));
		Post<Estudio>(app, "api/Datos/PostActualizarCandiEstudios", (c, e) => GuardarEstudio(e, false));
		Post(app, "api/Datos/PostEliminarCandiEstudios", c => S.Estudios.RemoveAll(e => e.ID == c.I("ID")) > 0 ? "OK" : "KO-No existe el estudio.");

		Get(app, "api/datos/GetIdiomasPorCodigo", c => S.Idiomas.Where(e => e.Empresa == c.I("Empresa") && e.Codigo == c.I("Codigo")).ToList());
		Post<Idioma>(app, "api/datos/PostInsertarCandiIdioma", (c, i) => GuardarIdioma(i, true));
		Post<Idioma>(app, "api/datos/PostActualizarCandiIdioma", (c, i) => GuardarIdioma(i, false));
		Post(app, "api/datos/PostEliminarCandiIdioma", c => S.Idiomas.RemoveAll(e => e.ID == c.I("ID")) > 0 ? "OK" : "KO-No existe el idioma.");

		Get(app, "api/datos/GetExperienciaPorCodigo", c => S.Experiencias.Where(e => e.Empresa == c.I("Empresa") && e.Codigo == c.I("Codigo")).OrderByDescending(e => e.FechaIni).ToList());
		Post<Experiencia>(app, "api/Datos/PostInsertarCandiExperiencia", (c, e) => GuardarExperiencia(e, true));
		Post<Experiencia>(app, "api/Datos/PostActualizarCandiExperiencia", (c, e) => GuardarExperiencia(e, false));
		Post(app, "api/Datos/PostEliminarCandiExperiencia", c => S.Experiencias.RemoveAll(e => e.Id == c.I("ID")) > 0 ? "OK" : "KO-No existe la experiencia.");

		Get(app, "api/datos/GetVestuario", c => S.Conf(c.I("BBDD"), c.I("Empresa")).Prendas.Select(p =>
		{
			var v = Copia(p);
			var id = S.Tallas.FirstOrDefault(t => t.Empresa == c.I("Empresa") && t.Candidato == c.I("Codigo") && t.IdPrenda == p.IdPrenda)?.IdTalla;
			v.TallaSeleccionada = v.Tallas.FirstOrDefault(t => t.IdTalla == id) ?? new Talla { NombreTalla = "" };
			return v;
		}).ToList());
		Post<Vestuario>(app, "api/datos/PostActualizarVestuario", (c, v) =>
		{
			var prenda = S.Conf(c.I("BBDD"), c.I("Empresa")).Prendas.FirstOrDefault(p => p.IdPrenda == v?.IdPrenda);
			if (prenda == null || !prenda.Tallas.Any(t => t.IdTalla == v.TallaSeleccionada?.IdTalla))
				return "KO-La prenda o la talla no existen.";
			S.Tallas.RemoveAll(t => t.Empresa == c.I("Empresa") && t.Candidato == c.I("Codigo") && t.IdPrenda == v.IdPrenda);
			S.Tallas.Add(new VestuarioCandidato { Empresa = c.I("Empresa"), Candidato = c.I("Codigo"), IdPrenda = v.IdPrenda, IdTalla = v.TallaSeleccionada.IdTalla });
			return "OK";
		});

		Get(app, "api/datos/GetEnvioPINFirmaViaEmail", c => S.Conf(c.I("BBDD"), c.I("Empresa")).EnvioPINFirmaViaEmail ? "S" : "N");
		Get(app, "api/datos/GetTienePFX", c => S.CuentaTrabajador(c.I("Empresa"), c.I("Trabajador")) is Cuenta u && !string.IsNullOrEmpty(u.ClavePFX) ? "S" : "N");

		Get(app, "api/Datos/GetDatosGenerales", c => S.Candi(c.I("Empresa"), c.I("Codigo")) is Candidato x ? Conectado(x) : new Candidato("KO-No existe el candidato."));
		Post<Candidato>(app, "api/Datos/PostActualizarDatosGenerales", (c, nuevo) =>
		{
			var x = nuevo == null ? null : S.Candi(nuevo.Empresa, nuevo.Codigo);
			if (x == null)
				return "KO-No existe el candidato.";
			if (string.IsNullOrWhiteSpace(nuevo.Nombre) || string.IsNullOrWhiteSpace(nuevo.Nif))
				return "KO-El nombre y el NIF son obligatorios.";
			if (S.Candidatos.Any(o => o != x && o.Empresa == x.Empresa && string.Equals(o.Nif, nuevo.Nif, StringComparison.OrdinalIgnoreCase)))
				return "KO-NIF ya registrado.";
			var u = S.CuentaDe(x.Empresa, x.Codigo);
			bool trabajador = u?.Trabajador > 0;
			if (trabajador && !(u.Modulos.PermiteModificarTrabajador))
			{
				S.Registro.Add($"Solicitud de cambio de datos del trabajador {u.Trabajador}: {JsonConvert.SerializeObject(nuevo)}");
				return "KOK-Los datos de un trabajador los revisa la oficina: se ha registrado tu solicitud de cambio.";
			}
			var pos = S.Candidatos.IndexOf(x);
			nuevo.TieneContratosActivos = x.TieneContratosActivos;
			nuevo.TieneNominasCalculadas = x.TieneNominasCalculadas;
			nuevo.Mensaje = null;
			S.Candidatos[pos] = nuevo;
			if (c.B("PropagarNumSS"))
				S.Registro.Add($"NumSS {nuevo.NumSS} propagado a los contratos del candidato {nuevo.Codigo}");
			return "OK";
		});
		Get(app, "api/datos/CompruebaNIFDuplicado", c => S.Candidatos.Any(o => o.Empresa == c.I("Empresa") && o.Codigo != c.L("Candidato")
			&& string.Equals(o.Nif, c.Q("NIF").Trim(), StringComparison.OrdinalIgnoreCase)) ? "KO-NIF ya registrado." : "OK");
		Get(app, "api/datos/CompruebaNumSSDuplicado", c => S.Candidatos.Any(o => o.Empresa == c.I("Empresa") && o.Codigo != c.L("Candidato")
			&& !string.IsNullOrEmpty(o.NumSS) && o.NumSS == c.Q("NumSS").Trim()) ? "KO-Número de la Seguridad Social ya registrado." : "OK");

		Get(app, "api/datos/GetCV", c => S.CVs.FirstOrDefault(v => v.Empresa == c.I("Empresa") && v.Candidato == c.I("Candidato")) is CvSeed cv
			? new CurriculumPDF(cv.Nombre, cv.CV ?? Pdf.Create(cv.Nombre, new[] { cv.Texto }), cv.Texto)
			: new CurriculumPDF("KO-Documento no encontrado"));
		Post<CurriculumPDF>(app, "api/datos/PostActualizarCV", (c, cv) =>
		{
			if (S.Candi(c.I("Empresa"), c.L("Candidato")) == null)
				return "KO-No existe el candidato.";
			S.CVs.RemoveAll(v => v.Empresa == c.I("Empresa") && v.Candidato == c.I("Candidato"));
			if (cv?.CV != null)
				S.CVs.Add(new CvSeed { Empresa = c.I("Empresa"), Candidato = c.I("Candidato"), Nombre = cv.Nombre, CV = cv.CV, Texto = cv.TextoCV ?? Pdf.Texto(cv.CV) });
			return "OK";
		});
		Post<string>(app, "api/datos/GetTextoCV", (c, b64) =>
		{
			byte[] bytes;
			try
			{
				bytes = Convert.FromBase64String(b64 ?? "");
			}
			catch (FormatException)
			{
				return "KO-El fichero no llega en Base64.";
			}
			var texto = Pdf.Texto(bytes);
			return texto == null ? "KO-El fichero " + c.Q("NombreFichero") + " no es un PDF." : texto;
		});

		Get(app, "api/Datos/GetClasificaciones", c => S.Clasificaciones.FirstOrDefault(x => x.Empresa == c.I("Empresa") && x.Codigo == c.I("Codigo"))
			?? new Clasificacion(null) { Empresa = c.I("Empresa"), Codigo = c.I("Codigo"), AreaFun = "", Sector = "", Puesto = "", NivelExpe = "" });
		Post<Clasificacion>(app, "api/Datos/PostClasificacion", (c, x) =>
		{
			if (x == null || S.Candi(x.Empresa, x.Codigo) == null)
				return "KO-No existe el candidato.";
			if (new[] { x.AreaFun, x.Sector, x.Puesto, x.NivelExpe }.Any(string.IsNullOrWhiteSpace))
				return "KO-¡Debes proporcionar todos los campos de la clasificación!";
			S.Clasificaciones.RemoveAll(o => o.Empresa == x.Empresa && o.Codigo == x.Codigo);
			x.Mensaje = null;
			S.Clasificaciones.Add(x);
			return "OK";
		});

		Get(app, "api/IRPF/GetTrabajadorConFirmaDigitalAvanzada", c => S.CuentaDe(c.I("Empresa"), c.L("Codigo"))?.FirmaAvanzada == true ? "S" : "N");
		Get(app, "api/IRPF/GetCertificadoDiscapacidadObligatorio", c => S.Conf(c.I("BBDD"), c.I("Empresa")).CertificadoDiscapacidadObligatorio ? "S" : "N");
		Get(app, "api/IRPF/GetDatosIRPF", c =>
		{
			if (S.DatosIRPF.FirstOrDefault(d => d.Empresa == c.I("Empresa") && d.Candidato == c.I("Codigo")) is IrpfSeed d)
				return (DatosIRPF)d;
			var x = S.Candi(c.I("Empresa"), c.I("Codigo"));
			return x == null ? new DatosIRPF { Mensaje = "KO-No existe el candidato." }
				: new DatosIRPF { Nombre = S.Nombre(x), NIF = x.Nif, FechaNacimiento = (short)(x.FechaNac?.Year ?? 0), SituacionFamiliar = 3, Descencientes = new(), Ascencientes = new() };
		});
		Post<DatosIRPF>(app, "api/IRPF/PostEnviarYFirmar145", (c, d) =>
		{
			var yo = c.Yo();
			if (yo.Candidato != c.I("Codigo") || yo.Empresa != c.I("Empresa"))
				return "KO-Los datos no corresponden a la sesión iniciada.";
			var token = S.Tokens.Where(t => t.Value == yo.Clave).Select(t => t.Key);
			if (!token.Any(t => t.Replace('\\', '_').Replace('/', '_').Replace('+', '-').Replace("=", "") == c.Q("SessionID")))
				return "KO-La sesión no es válida.";
			var error = S.ComprobarPin(yo, null, c.Q("PIN"), c.Q("Password"));
			if (error != "")
				return "KO-" + error[(error.IndexOf('-') + 1)..];
			if (d == null || string.IsNullOrWhiteSpace(d.NIF))
				return "KO-Faltan los datos del modelo 145.";
			S.DatosIRPF.RemoveAll(x => x.Empresa == yo.Empresa && x.Candidato == yo.Candidato);
			var guardado = JsonConvert.DeserializeObject<IrpfSeed>(JsonConvert.SerializeObject(d));
			guardado.Empresa = yo.Empresa;
			guardado.Candidato = yo.Candidato;
			guardado.Mensaje = null;
			S.DatosIRPF.Add(guardado);
			S.Registro.Add($"Modelo 145 firmado por {c.Q("Usuario")} desde {c.Q("IP")}");
			S.Enviar("email", S.Candi(yo.Empresa, yo.Candidato)?.Email ?? yo.Usuario, "Modelo 145 firmado: " + Pdf.Base64("Modelo 145", d.Nombre, d.NIF).Length + " bytes adjuntos");
			return "OK";
		});
		Post(app, "api/IRPF/PostNuevoCertificado", c =>
		{
			var u = S.CuentaTrabajador(c.I("Empresa"), c.I("Trabajador"));
			if (u == null)
				return "KO-No existe el trabajador.";
			if (c.Q("Clave").Length < 6)
				return "KO-La contraseña del certificado debe tener al menos 6 caracteres.";
			u.ClavePFX = c.Q("Clave");
			return "OK";
		});

		Get(app, "api/MisDatos/GetHaySolicitudes", c => c.Yo().Modulos.HaySolicitudesNET4 ? "S" : "N");
		Get(app, "api/MisDatos/GetHayVestuario", c => S.Conf(c.Yo().BBDD, c.Yo().Empresa).Prendas.Count > 0 ? "S" : "N");
		Get(app, "api/MisDatos/GetHayDatosIRPF", c => S.DatosIRPF.Any(d => d.Empresa == c.I("empresa") && d.Candidato == c.I("solicitud")) ? "S" : "N");

		Get(app, "api/Contactar/GetMotivosContacto", c => S.Conf(c.I("BBDD"), c.Yo().Empresa).Motivos);
		Get(app, "api/Contactar/GetRRSS", c => S.Conf(c.I("BBDD"), c.I("Empresa")).RRSS);
		Post<Contacto>(app, "api/contactar/PostContactar", (c, x) =>
		{
			if (x == null || string.IsNullOrWhiteSpace(x.Descripcion))
				return "KO-La descripción es obligatoria.";
			var motivo = S.Conf(c.I("BBDD"), c.I("Empresa")).Motivos.FirstOrDefault(m => m.Id == x.Motivo?.Id);
			if (motivo == null)
				return "KO-El motivo de contacto no existe.";
			if (!motivo.Anonimo && string.IsNullOrWhiteSpace(x.Email) && string.IsNullOrWhiteSpace(x.Telefono))
				return "KO-El email o el teléfono de contacto es obligatorio.";
			S.Contactos.Add(x);
			S.Enviar("email", S.Conf(c.I("BBDD"), c.I("Empresa")).ParamWeb.GetValueOrDefault("EMAILCONTACTO", "oficina"), $"[{motivo.Nombre}] {x.Descripcion}");
			return "OK";
		});
	}

	Candidato Conectado(Candidato x)
	{
		var u = S.CuentaDe(x.Empresa, x.Codigo);
		x.TieneContratosActivos = u != null && Contratos(u.Empresa, u.Trabajador).Any();
		x.TieneNominasCalculadas = u != null && S.Documentos.Any(d => d.Ambito == "NOMINA" && d.CodTrabajador == u.Trabajador && u.Trabajador > 0);
		return x;
	}

	string GuardarImagen(ImagenPerfil i)
	{
		var u = i == null ? null : S.CuentaDe(i.Empresa, i.CodigoCandidato);
		if (u == null)
			return "KO-No existe el candidato.";
		if (string.IsNullOrEmpty(i.AdjuntoImagen))
			return "KO-No se ha recibido la imagen.";
		u.NombreImagen = i.NombreImagen;
		u.Imagen = i.AdjuntoImagen;
		return "OK";
	}

	string GuardarEstudio(Estudio e, bool nuevo)
	{
		if (e == null || S.Candi(e.Empresa, e.Codigo) == null)
			return "KO-No existe el candidato.";
		if (string.IsNullOrWhiteSpace(e.NivelEstudios) || string.IsNullOrWhiteSpace(e.Titulo))
			return "KO-El nivel de estudio y el título son obligatorios.";
		if (e.FechaFin != null && e.FechaFin < e.FechaIni)
			return "KO-La fecha fin debe ser posterior a la fecha de inicio.";
		e.NivelEstudiosDescripcion = Desc("NivelEstudio", e.NivelEstudios);
		e.TipoDescripcion = e.Tipo == "1" ? "Curso" : "E. Reglada";
		e.TituloDescripcion = Desc("Titulacion", e.Titulo) ?? e.Titulo;
		e.Mensaje = null;
		if (nuevo)
			e.ID = S.Estudios.Select(x => x.ID).DefaultIfEmpty().Max() + 1;
		else if (S.Estudios.RemoveAll(x => x.ID == e.ID) == 0)
			return "KO-No existe el estudio.";
		S.Estudios.Add(e);
		return "OK";
	}

	string GuardarIdioma(Idioma i, bool nuevo)
	{
		if (i == null || S.Candi(i.Empresa, i.Codigo) == null)
			return "KO-No existe el candidato.";
		if (string.IsNullOrWhiteSpace(i.Idiom) || i.Habla == null || i.Escribe == null || i.Traduce == null || i.Lee == null)
			return "KO-El idioma y sus niveles son obligatorios.";
		if (nuevo && S.Idiomas.Any(x => x.Empresa == i.Empresa && x.Codigo == i.Codigo && x.Idiom == i.Idiom))
			return "KO-Ya tienes ese idioma en tu currículum.";
		i.NombreIdioma = Desc("Idiomas", i.Idiom);
		foreach (var (nivel, set) in new (int? n, Action<string> s)[] { (i.Habla, v => i.NivelHabla = v), (i.Escribe, v => i.NivelEscribe = v), (i.Traduce, v => i.NivelTraduce = v), (i.Lee, v => i.NivelLee = v) })
			set(S.Listas.GetValueOrDefault("NivelesIdioma")?.FirstOrDefault(x => x.Codigo == nivel)?.Descripcion);
		i.Mensaje = null;
		if (nuevo)
			i.ID = S.Idiomas.Select(x => x.ID).DefaultIfEmpty().Max() + 1;
		else if (S.Idiomas.RemoveAll(x => x.ID == i.ID) == 0)
			return "KO-No existe el idioma.";
		S.Idiomas.Add(i);
		return "OK";
	}

	string GuardarExperiencia(Experiencia e, bool nuevo)
	{
		if (e == null || S.Candi(e.Empresa, e.Codigo) == null)
			return "KO-No existe el candidato.";
		if (string.IsNullOrWhiteSpace(e.NombreEmpresa) || string.IsNullOrWhiteSpace(e.Sector) || string.IsNullOrWhiteSpace(e.AreaFun) || string.IsNullOrWhiteSpace(e.Puesto) || string.IsNullOrWhiteSpace(e.Funciones))
			return "KO-Empresa, sector, área funcional, puesto y funciones son obligatorios.";
		if (DateTime.TryParse(e.FechaFin, Store.Es, System.Globalization.DateTimeStyles.None, out var fin) && fin < e.FechaIni)
			return "KO-La fecha fin debe ser posterior a la fecha de inicio.";
		e.NombreSector = Desc("Sectores", e.Sector);
		e.NombreAreaFun = Desc("AreaFun", e.AreaFun);
		e.NombrePuesto = Desc("Puestos", e.Puesto);
		e.Mensaje = null;
		if (nuevo)
			e.Id = S.Experiencias.Select(x => x.Id).DefaultIfEmpty().Max() + 1;
		else if (S.Experiencias.RemoveAll(x => x.Id == e.Id) == 0)
			return "KO-No existe la experiencia.";
		S.Experiencias.Add(e);
		return "OK";
	}
}
