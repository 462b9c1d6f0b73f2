// Stand-in for Shiny.Push.FirebaseMessaging's registration (package not served here): the app's push delegate and the stand-in push manager.
using Shiny.Push;

namespace Shiny;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddPushFirebaseMessaging<TDelegate>(this IServiceCollection services) where TDelegate : PushDelegate
    {
        services.AddSingleton<PushDelegate, TDelegate>();
        services.AddSingleton<IPushManager, PushManager>();
        return services;
    }
}
