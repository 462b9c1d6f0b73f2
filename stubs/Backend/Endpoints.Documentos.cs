// Backend stand-in: documents and payslips (api/documentos) and document signing (api/firma, api/Redirect).
using EvvoVan.Models;

namespace EvvoVan.Backend;

public partial class Endpoints
{
	static string Entidad(int trabajador) => trabajador.ToString("00000000");

	IEnumerable<DocSeed> Docs(string ambito, HttpContext c) =>
		S.Documentos.Where(d => d.Ambito == ambito && EnRango(d.Fecha, c) && (c.Q("TipoDocumento") is "" or "-1" || d.TipoDocumento?.Codigo == c.Q("TipoDocumento")));

	static bool EnRango(DateTime fecha, HttpContext c) => Api.EnRango(fecha, c.F("FechaDesde"), c.F("FechaHasta"));

	static Documento Vista(DocSeed d)
	{
		var v = Copia<Documento>(d);
		v.Archivo = null;
		v.Bytes = null;
		// The app picks each document's card by the list it comes in.
		v.Categoria = d.Ambito == "NOMINA" ? "NOMINAS" : d.Ambito == "EMPRESA" ? "DOCEMPRESA" : "DOCPERSONAL";
		return v;
	}

	List<DocSeed> Nominas(int trabajador, int ejercicio, int empresa = 0) =>
		S.Documentos.Where(d => d.Ambito == "NOMINA" && d.CodTrabajador == trabajador && d.AnyoLiquidacion == ejercicio && (empresa == 0 || d.Empresa == empresa)).ToList();

	/// <summary>The mandatory document types the worker has not uploaded yet.</summary>
	IEnumerable<TipoDocSeed> ObligatoriosPendientes(int bbdd, int empresa, int trabajador) => S.Conf(bbdd, empresa).TiposDocumento
		.Where(t => t.Obligatorio && !S.Documentos.Any(d => d.Ambito == "TRABAJADOR" && d.Empresa == empresa && d.CodTrabajador == trabajador && d.TipoDocumento?.Codigo == t.Codigo));

	void MapDocumentos(WebApplication app)
	{
		Get(app, "api/documentos/GetCertificadosIRPF", c =>
		{
			var nominas = Nominas(c.I("Trabajador"), c.I("Ejercicio"), c.I("Empresa"));
			var candi = S.Candi(c.Yo().Empresa, c.Yo().Candidato);
			if (nominas.Count == 0)
				return new Documento { Archivo = "KO|No hay retribuciones en el ejercicio " + c.Q("Ejercicio") + ".", Mensaje = "KO-Sin datos" };
			decimal total = nominas.Sum(n => n.Importe);
			var fecha = c.F("Fecha") ?? DateTime.Today;
			return new Documento
			{
				Nombre = $"Certificado de retenciones {c.Q("Ejercicio")}", Fecha = fecha, Empresa = c.I("Empresa"), NombreEmpresa = S.Conf(c.Yo().BBDD, c.I("Empresa")).Nombre,
				Tipo = "CERTIFICADOIRPF", Categoria = "CERTIFICADOIRPF", Descripcion = $"Ejercicio {c.Q("Ejercicio")}", Importe = total, Trabajador = Entidad(c.I("Trabajador")),
				Archivo = Pdf.Base64("Certificado de retenciones e ingresos a cuenta del IRPF", $"Ejercicio: {c.Q("Ejercicio")}", $"Perceptor: {S.Nombre(candi)} ({candi?.Nif})",
					$"Retribuciones dinerarias: {total.ToString("N2", Store.Es)} EUR", $"Nóminas incluidas: {nominas.Count}", $"Fecha: {Api.Fecha(fecha)}"),
			};
		});
		Get(app, "api/documentos/GetEmpresasCertificadoIRPF", c =>
		{
			var u = S.CuentaDe(c.I("Empresa"), c.L("Candidato"));
			return S.Documentos.Where(d => d.Ambito == "NOMINA" && u != null && d.CodTrabajador == u.Trabajador && d.AnyoLiquidacion == c.I("Ejercicio"))
				.Select(d => d.Empresa).Distinct().Select(e => new Empresa { Codigo = e, Nombre = S.Conf(u.BBDD, e).Nombre }).ToList();
		});
		Get(app, "api/documentos/GetDocumentosPorEmpresa", c => Docs("EMPRESA", c).Where(d => d.Empresa == c.I("Empresa")).Select(Vista).ToList());
		Get(app, "api/documentos/GetDocumentosPorTrabajador", c => Docs("TRABAJADOR", c)
			.Where(d => d.Empresa == c.I("Empresa") && ((d.CodTrabajador == c.I("Trabajador") && d.CodTrabajador > 0) || d.Candidato == c.I("Candidato"))).Select(Vista).ToList());
		Get(app, "api/documentos/GetNominas", c => S.Documentos.Where(d => d.Ambito == "NOMINA" && d.Empresa == c.I("Empresa") && d.CodTrabajador == c.I("Trabajador")
			&& EnRango(d.FechaLiquidacion, c) && (c.Q("TipoDocumento") == "" || d.TipoDocumento?.Codigo == c.Q("TipoDocumento")))
			.OrderByDescending(d => d.FechaLiquidacion).Select(Vista).ToList());
		Get(app, "api/documentos/GetTipoNominas", c => S.Conf(c.I("BBDD"), c.I("Empresa")).TiposNomina);
		// The list for browsing starts with "-1" (all types); the one for uploading holds the types that can be uploaded.
		Get(app, "api/documentos/GetTipoDocumentos", c => (c.B("EsSubida") ? new List<TipoDocumento>() : new List<TipoDocumento> { new() { Codigo = "-1", Nombre = "Todos" } })
			.Concat(S.Conf(c.I("BBDD"), c.I("Empresa")).TiposDocumento.Where(t => !c.B("EsSubida") || t.Subida)
			.Select(t => new TipoDocumento { Codigo = t.Codigo, Nombre = t.Nombre, Reciente = t.Reciente })).ToList());
		Get(app, "api/documentos/GetTipoDocumentosObligatoriosNoProporcionados", c => ObligatoriosPendientes(c.I("BBDD"), c.I("Empresa"), c.I("Trabajador"))
			.Select(t => new TipoDocumento { Codigo = t.Codigo, Nombre = t.Nombre }).ToList());
		Get(app, "api/documentos/GetDocumentoByID", c =>
		{
			var d = S.Documentos.FirstOrDefault(d => d.Empresa == c.I("Empresa") && d.Centro == c.I("Centro") && d.TipoEntidad == c.I("TipoEntidad")
				&& d.Entidad == c.Q("Entidad") && d.TipoDocumento?.Codigo == c.Q("TipoDocumento") && d.Contador == c.I("Contador"));
			if (d != null)
				return "OK-" + d.Archivo;
			var p = S.Presencias.FirstOrDefault(p => p.Empresa == c.I("Empresa") && p.Sucursal == c.I("Centro") && p.TipoEntidad == c.I("TipoEntidad") && p.Entidad == c.Q("Entidad")
				&& p.TipoDocumento == c.Q("TipoDocumento") && p.Contador == c.I("Contador"));
			return p == null ? "KO-Documento no encontrado." : "OK-" + Pdf.Base64("Registro de jornada", LineasJornada(p).ToArray());
		});
		Post<Documento>(app, "api/documentos/PostDocumento", (c, d) =>
		{
			var yo = c.Yo();
			if (d == null || string.IsNullOrWhiteSpace(d.Tipo) || (string.IsNullOrEmpty(d.Archivo) && d.Bytes == null))
				return "KO-El tipo de documento y el documento a anexar son obligatorios.";
			var tipo = S.Conf(yo.BBDD, d.Empresa).TiposDocumento.FirstOrDefault(t => t.Codigo == d.Tipo && t.Subida);
			if (tipo == null)
				return "KO-Ese tipo de documento no se puede subir.";
			var archivo = d.Archivo ?? Convert.ToBase64String(d.Bytes);
			long mb = S.Usuarios.FirstOrDefault(u => u.Candidato == c.I("Candidato") && u.Empresa == d.Empresa)?.Modulos.TamanyoMaximoSubida ?? 0;
			if (mb > 0 && archivo.Length * 3L / 4 > mb * 1024 * 1024)
				return $"KO-El documento supera el tamaño máximo de {mb} MB.";
			int trabajador = S.CuentaDe(d.Empresa, c.L("Candidato"))?.Trabajador ?? 0;
			S.Documentos.Add(new DocSeed
			{
				Ambito = "TRABAJADOR", Empresa = d.Empresa, Candidato = c.I("Candidato"), CodTrabajador = trabajador, TipoEntidad = 1, Entidad = Entidad(trabajador),
				Contador = S.Documentos.Select(x => x.Contador).DefaultIfEmpty().Max() + 1, TipoDocumento = new TipoDocumento { Codigo = tipo.Codigo, Nombre = tipo.Nombre },
				Tipo = tipo.Codigo, Categoria = tipo.Nombre, Nombre = d.NombreFichero, NombreFichero = d.NombreFichero, Descripcion = d.Descripcion, Fecha = DateTime.Now, Archivo = archivo,
			});
			S.Registro.Add($"Documento {d.NombreFichero} subido por {c.Q("Usuario")}");
			return "OK";
		});
		Get(app, "api/documentos/GetDocuNomina", c =>
		{
			var mes = c.Q("MesAnioLiq");
			var d = S.Documentos.FirstOrDefault(d => d.Ambito == "NOMINA" && d.Empresa == c.I("Empresa") && d.Centro == c.I("Centro") && d.NumNomina == c.I("NumNomina")
				&& d.NumRecibo == c.I("Numero") && d.TipoDocumento?.Codigo == c.Q("TipoNomina") && d.MesLiquidacion.ToString("00") + d.AnyoLiquidacion == mes);
			return d == null ? new Documento { Mensaje = "KO-Nómina no encontrada." } : new Documento { Nombre = d.Nombre, Archivo = d.Archivo, Fecha = d.Fecha };
		});
	}
}
