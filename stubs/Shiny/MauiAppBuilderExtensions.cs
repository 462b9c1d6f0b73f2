// Stand-in for Shiny.Hosting.Maui's UseShiny (package not served here): makes the app's services the Shiny host's once the app is built.
using Microsoft.Maui.Hosting;
using Shiny.Hosting;

namespace Shiny;

public static class MauiAppBuilderExtensions
{
    public static MauiAppBuilder UseShiny(this MauiAppBuilder builder)
    {
        builder.Services.AddSingleton<IMauiInitializeService, HostInitializer>();
        return builder;
    }

    sealed class HostInitializer : IMauiInitializeService
    {
        public void Initialize(IServiceProvider services) => Host.Current = new Host(services);
    }
}
