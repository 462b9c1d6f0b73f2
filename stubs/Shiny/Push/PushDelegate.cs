// Stand-in for Shiny.Push.PushDelegate (package not served here): the app's hooks for push events.
namespace Shiny.Push;

public abstract class PushDelegate
{
    /// <summary>The user opened the app from a push notification.</summary>
    public virtual Task OnEntry(PushNotification notification) => Task.CompletedTask;

    /// <summary>A push arrived while the app runs.</summary>
    public virtual Task OnReceived(PushNotification notification) => Task.CompletedTask;

    public virtual Task OnNewToken(string token) => Task.CompletedTask;

    public virtual Task OnUnRegistered(string token) => Task.CompletedTask;
}
