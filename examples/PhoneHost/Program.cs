// Starts the app on this machine and is its phone: prints each page shown and reads the user's commands from standard input.
using PhoneHost;
using Shiny.Hosting;
using Shiny.Push;

string? Option(string name) => Array.IndexOf(args, name) is int i and >= 0 && i + 1 < args.Length ? args[i + 1] : null;

string data = Option("--data") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "EvvoVan.PhoneHost");
// --setting Key=Value: a value of the app's Settings section, as a client's settings file gives it.
var settings = Option("--setting")?.Split('=', 2) is [string key, string value] ? new Dictionary<string, string> { [key] = value } : null;
// A push as Firebase hands it to the app, through the Shiny stand-in: its data "key=value&key=value", its text "title: message".
PushManager Pushes() => (PushManager)Host.Current.Services.GetService(typeof(IPushManager))!;
PushNotification Push(string pairs, string text = "") => new(pairs.Split('&').Select(x => x.Split('=', 2)).ToDictionary(x => x[0], x => x.ElementAtOrDefault(1) ?? ""),
    new Notification(text.Split(": ", 2)[0], text.Split(": ", 2).ElementAtOrDefault(1)));
// --push DATA: the app is opened by tapping that push's notification.
Phone phone = Phone.Start(Option("--backend"), data, settings: settings, launch: Option("--push") is string tapped ? () => Pushes().Tap(Push(tapped)) : null);

string shown = "";
object print = new();
void Show(string screen)
{
    lock (print)
        if (screen != shown)
            Console.Out.WriteLine((shown = screen) + Environment.NewLine);
}

Show(phone.Settle());
// What changes while the user reads is shown too.
_ = Task.Run(async () =>
{
    while (true)
    {
        await Task.Delay(500);
        Show(phone.Settle(400, 2000));
    }
});

while (true)
{
    string? line = Console.ReadLine();
    if (line == null || line.Trim() == "quit")
        break;
    if (phone.Dialog != null)
        phone.Answer(line);
    else
    {
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.FirstOrDefault())
            {
                case "tap": phone.Tap(int.Parse(words[1])); break;
                case "type": phone.Type(int.Parse(words[1]), words.Length > 2 ? words[2] : ""); break;
                case "pick": phone.Pick(int.Parse(words[1]), int.Parse(words[2])); break;
                case "push": Application.Current!.Dispatcher.Dispatch(() => Pushes().Receive(Push(words[1], words.Length > 2 ? words[2] : ""))); break;
                case "back": phone.Back(); break;
                case "menu": phone.Menu(); break;
                case null: continue;
                default: Console.Out.WriteLine("commands: tap N | type N TEXT | pick N INDEX | push DATA TITLE: MESSAGE | back | menu | quit"); continue;
            }
        }
        catch (Exception ex) when (ex is ArgumentException or FormatException or IndexOutOfRangeException)
        {
            Console.Out.WriteLine("! " + ex.Message);
            continue;
        }
    }
    Show(phone.Settle());
}
phone.Quit();
