// Stand-in for Plugin.LocalNotification's NotificationRequest and NotificationRequestSchedule (package not served here).
namespace Plugin.LocalNotification;

/// <summary>
/// Only the fields the app sets are here; the package's request has many more.
/// </summary>
public class NotificationRequest
{
    public int NotificationId { get; set; }

    public string Title { get; set; }

    public string Subtitle { get; set; }

    public string Description { get; set; }

    public int BadgeNumber { get; set; }

    public NotificationRequestSchedule Schedule { get; set; }
}

public class NotificationRequestSchedule
{
    public DateTime? NotifyTime { get; set; }
}
