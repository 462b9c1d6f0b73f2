// Backend stand-in: request and reply helpers (query values in the es-ES forms the app sends, Newtonsoft JSON replies).
using System.Globalization;
using EvvoVan.Models;
using Newtonsoft.Json;

namespace EvvoVan.Backend;

public static class Api
{
	public static CultureInfo Es => Store.Es;

	/// <summary>A Newtonsoft JSON reply; a string becomes a JSON string literal.</summary>
	public static IResult Json(object valor) => Results.Content(JsonConvert.SerializeObject(valor, Ajustes), "application/json; charset=utf-8");

	// Dates travel as local wall-clock times without an offset, as the app writes them.
	static readonly JsonSerializerSettings Ajustes = new() { DateTimeZoneHandling = DateTimeZoneHandling.Unspecified };

	/// <summary>A JSON string whose content is JSON (the double-encoded replies).</summary>
	public static IResult Json2(object valor) => Json(JsonConvert.SerializeObject(valor, Ajustes));

	public static string Q(this HttpContext c, string clave) => c.Request.Query.TryGetValue(clave, out var v) ? v.ToString() : "";

	public static int I(this HttpContext c, string clave, int defecto = 0) =>
		int.TryParse(c.Q(clave), NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : defecto;

	public static long L(this HttpContext c, string clave, long defecto = 0) =>
		long.TryParse(c.Q(clave), NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : defecto;

	public static bool B(this HttpContext c, string clave) => bool.TryParse(c.Q(clave), out var b) && b;

	public static double Dbl(this HttpContext c, string clave) =>
		double.TryParse(c.Q(clave), NumberStyles.Float, Es, out var d) ? d : 0;

	/// <summary>A date as the app sends it (dd/MM/yyyy, d/M/yyyy, with or without time); null when blank or unreadable.</summary>
	public static DateTime? F(this HttpContext c, string clave) =>
		DateTime.TryParse(c.Q(clave), Es, DateTimeStyles.None, out var d) ? d : null;

	public static async Task<T> Body<T>(this HttpContext c)
	{
		using var reader = new StreamReader(c.Request.Body);
		var texto = await reader.ReadToEndAsync();
		return string.IsNullOrWhiteSpace(texto) ? default : JsonConvert.DeserializeObject<T>(texto);
	}

	/// <summary>The account whose Bearer token came with the request (null on the endpoints open before login).</summary>
	public static Cuenta Yo(this HttpContext c) => c.Items["cuenta"] as Cuenta;

	public static bool EnRango(DateTime fecha, DateTime? desde, DateTime? hasta) =>
		(desde == null || fecha.Date >= desde.Value.Date) && (hasta == null || fecha.Date <= hasta.Value.Date);

	public static string Fecha(DateTime d) => d.ToString("dd/MM/yyyy", Es);
}
