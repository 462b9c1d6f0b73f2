// Stand-in for CommunityToolkit.Maui.Alerts.Toast (package not served here): the toast's text goes to the console as "[toast] text".
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Alerts;

public class Toast
{
    readonly string text;

    Toast(string text) => this.text = text;

    public static Toast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14) => new(message);

    public Task Show()
    {
        Console.Out.WriteLine($"[toast] {text}");
        return Task.CompletedTask;
    }
}
