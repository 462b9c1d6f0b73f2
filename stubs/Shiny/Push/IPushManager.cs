// Stand-in for Shiny.Push.IPushManager (package not served here): asks for push access and the device's registration token.
namespace Shiny.Push;

public interface IPushManager
{
    Task<PushAccessState> RequestAccess();
}

public record PushAccessState(AccessState Status, string? RegistrationToken);
