// Stand-in for Plugin.LocalNotification's LocalNotificationCenter (package not served here): a notification goes to the console as "[notification] title: text" at its scheduled time.
namespace Plugin.LocalNotification;

public class LocalNotificationCenter
{
    public static LocalNotificationCenter Current { get; } = new();

    public async Task<bool> Show(NotificationRequest request)
    {
        DateTime? notifyTime = request.Schedule?.NotifyTime;
        if (notifyTime != null)
        {
            TimeSpan wait = notifyTime.Value - DateTime.Now;
            if (wait > TimeSpan.Zero)
                await Task.Delay(wait);
        }
        Console.Out.WriteLine($"[notification] {request.Title}: {request.Description}");
        return true;
    }
}
