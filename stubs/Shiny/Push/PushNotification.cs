// Stand-in for Shiny.Push.PushNotification and its Notification (package not served here): a push's data and its visible part.
namespace Shiny.Push;

public record PushNotification(IDictionary<string, string> Data, Notification? Notification);

public record Notification(string? Title = null, string? Message = null);
