// Backend stand-in: the EvvoVan REST backend (api/...) that the app's data services call, which can't be had here.
using EvvoVan.Backend;

Program.Create(args).Run();

public partial class Program
{
	/// <summary>Builds the backend listening on <paramref name="url"/> (as <c>--urls</c> does); the caller starts and stops it.</summary>
	public static WebApplication Create(string url) => Create(new[] { "--urls", url });

	public static WebApplication Create(string[] args)
	{
		var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
		if (string.IsNullOrEmpty(builder.Configuration["urls"]))
			builder.WebHost.UseUrls("http://127.0.0.1:5080");
		builder.Logging.SetMinimumLevel(LogLevel.Warning);
		var store = Store.Load(builder.Configuration["Seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
		builder.Services.AddSingleton(store);
		var app = builder.Build();
		app.Use(async (c, next) =>
		{
			var ruta = (c.Request.Path.Value ?? "").Trim('/').ToLowerInvariant();
			var auth = c.Request.Headers.Authorization.ToString();
			var token = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth[7..].Trim() : "";
			Cuenta cuenta;
			lock (store.Lock)
				cuenta = store.Cuenta(token);
			c.Items["cuenta"] = cuenta;
			if (cuenta == null && !Endpoints.Publica(ruta))
			{
				c.Response.StatusCode = StatusCodes.Status401Unauthorized;
				return;
			}
			await next();
		});
		Endpoints.Map(app, store);
		return app;
	}
}
