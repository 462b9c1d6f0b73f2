// Stand-in for Shiny's Firebase push manager (package not served here): hands out a registration token; Receive and Tap (not in the real API) deliver a push to the app's delegates as Firebase would.
using System.Security.Cryptography;

namespace Shiny.Push;

public class PushManager : IPushManager
{
    readonly IEnumerable<PushDelegate> delegates;
    string? token;

    public PushManager(IEnumerable<PushDelegate> delegates) => this.delegates = delegates;

    /// <summary>
    /// Access is always granted. The first request makes the token, which the delegates get as a new token.
    /// </summary>
    public async Task<PushAccessState> RequestAccess()
    {
        if (token == null)
        {
            token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
            foreach (PushDelegate pushDelegate in delegates)
                await pushDelegate.OnNewToken(token);
        }
        return new PushAccessState(AccessState.Available, token);
    }

    /// <summary>A push arrives while the app runs (resolve IPushManager and cast to call it).</summary>
    public Task Receive(PushNotification notification) => Task.WhenAll(delegates.Select(d => d.OnReceived(notification)));

    /// <summary>The user taps a push notification and the app opens from it.</summary>
    public Task Tap(PushNotification notification) => Task.WhenAll(delegates.Select(d => d.OnEntry(notification)));
}
