// Backend stand-in: route table of the REST backend; each area's handlers are in Endpoints.*.cs.
namespace EvvoVan.Backend;

public partial class Endpoints
{
	/// <summary>A reply that is a JSON string holding the JSON of the value (double-encoded).</summary>
	record Doble(object Valor);

	// Called before login (or by a guest), so they are served without a token.
	static readonly string[] Publicas = { "api/loginapp", "api/login", "api/getempresasbbddporusu", "api/notificaciones/add", "api/notificaciones/putestado",
		"api/notificaciones/estado", "api/ofertas/getofertas", "getparamweb" };

	public static bool Publica(string ruta) =>
		Publicas.Contains(ruta) || ruta.StartsWith("api/register/") || ruta.StartsWith("api/bbddempresa/") || ruta.StartsWith("api/inicio/");

	readonly Store S;

	Endpoints(Store store) => S = store;

	public static void Map(WebApplication app, Store store)
	{
		new Endpoints(store).MapAll(app);
	}

	void MapAll(WebApplication app)
	{
		MapLogin(app);
		MapDatos(app);
		MapDocumentos(app);
		MapFirma(app);
		MapPresencias(app);
		MapOtros(app);
		MapSolicitudes(app);
	}

	static IResult Reply(object valor) => valor is Doble d ? Api.Json2(d.Valor) : Api.Json(valor);

	void Get(WebApplication app, string ruta, Func<HttpContext, object> f) =>
		app.MapGet(ruta, (HttpContext c) => { lock (S.Lock) return Reply(f(c)); });

	void Post(WebApplication app, string ruta, Func<HttpContext, object> f) =>
		app.MapPost(ruta, (HttpContext c) => { lock (S.Lock) return Reply(f(c)); });

	void Post<T>(WebApplication app, string ruta, Func<HttpContext, T, object> f) =>
		app.MapPost(ruta, async (HttpContext c) =>
		{
			T body;
			try
			{
				body = await c.Body<T>();
			}
			catch (Exception)
			{
				return Results.BadRequest();
			}
			lock (S.Lock)
				return Reply(f(c, body));
		});
}
