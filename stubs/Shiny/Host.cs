// Stand-in for Shiny.Hosting.Host (package not served here): the services of the running app.
namespace Shiny.Hosting;

public class Host
{
    internal Host(IServiceProvider services) => Services = services;

    public static Host Current { get; internal set; }

    public IServiceProvider Services { get; }
}
