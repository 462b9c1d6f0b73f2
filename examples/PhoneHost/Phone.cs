// The phone: starts the app as Android would (device, dispatcher, MauiProgram, the App's window and its lifecycle) and is its screen and its user's hands.
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using EvvoVan;
using Microsoft.Extensions.Configuration;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;
using Stubs.Device;

namespace PhoneHost;

public sealed class Phone
{
    const BindingFlags Hidden = BindingFlags.Instance | BindingFlags.NonPublic;

    readonly UiThread ui;
    readonly Window window;
    (IDispatcherProvider Dispatchers, Application? App, CultureInfo? Culture, CultureInfo? UICulture) before;
    IDisposable device = null!;
    readonly Queue<(string Text, string[]? Choices, TaskCompletionSource<string?> Answer)> dialogs = new();
    Screen screen = new();
    Page? itemPage;
    readonly HashSet<Page> away = new();

    /// <summary>
    /// Starts the app. backendUrl, when given, replaces the app's Settings:APIBackendUrl; dataFolder
    /// keeps the phone's preferences and secure storage, so a later start with it finds the session;
    /// location is where the phone is (else PHONE_LOCATION, else nowhere); settings replace other
    /// values of the app's Settings section (a client's Particularidades); launch runs as the app's
    /// window is made, before it is shown: what the app was opened by (a tapped notification).
    /// </summary>
    public static Phone Start(string? backendUrl, string dataFolder, Location? location = null, IReadOnlyDictionary<string, string>? settings = null, Action? launch = null)
    {
        var before = (DispatcherProvider.Current, Application.Current, CultureInfo.DefaultThreadCurrentCulture, CultureInfo.DefaultThreadCurrentUICulture);
        IDisposable device = PhoneDevice.Install(dataFolder, location);
        // A UI thread of its own, made after the device: the app's work belongs to this start of the phone.
        var ui = new UiThread();
        DispatcherProvider.SetCurrent(ui);
        DependencyService.Register<IFontNamedSizeService, NamedFontSizes>();
        Phone phone = ui.Invoke(() => new Phone(ui, backendUrl, settings, launch));
        (phone.before, phone.device) = (before, device);
        return phone;
    }

    Phone(UiThread ui, string? backendUrl, IReadOnlyDictionary<string, string>? settings, Action? launch)
    {
        this.ui = ui;
        MauiApp mauiApp = MauiProgram.CreateMauiApp();
        if (backendUrl != null)
            mauiApp.Services.GetRequiredService<IConfiguration>()["Settings:APIBackendUrl"] = backendUrl;
        foreach (var (key, value) in settings ?? new Dictionary<string, string>())
            mauiApp.Services.GetRequiredService<IConfiguration>()["Settings:" + key] = value;

        var app = (IApplication)mauiApp.Services.GetRequiredService<IApplication>();
        window = (Window)app.CreateWindow(null);

        // A window handler gives the pages a MauiContext: the app's services for Shell routes and
        // MAUI's animation manager for FadeTo and its kin.
        var handler = new WindowStandIn();
        handler.SetMauiContext(new MauiContext(mauiApp.Services));
        window.Handler = handler;
        SubscribeDialogs();
        window.DescendantAdded += (_, e) => Enable(e.Element as Page);
        Enable(window.Page);

        ((IWindow)window).Created();
        launch?.Invoke();
        ((IWindow)window).Activated();
        if (window.Page is Shell shell)
        {
            shell.Navigated += (_, _) => ui.Dispatch(() => Reshow(shell));
            itemPage = Realize(shell);
        }
    }

    /// <summary>The screen as text: "== route | title", then one numbered line per element.</summary>
    public string Read() => ui.Invoke(() =>
    {
        if (window.Page is Shell shell)
            Realize(shell);
        Enable(window.Page);
        foreach (Page modal in window.Page.Navigation.ModalStack)
            Enable(modal);
        screen = Screen.Read(window);
        return screen.Text;
    });

    /// <summary>The number of the first element of the last screen read whose line holds text, or 0.</summary>
    public int Find(string text) => screen.Elements.FindIndex(x => x.Text.Contains(text, StringComparison.OrdinalIgnoreCase)) + 1;

    public void Tap(int n) => Act(n, x => x.Tap, tap => tap());

    public void Type(int n, string text) => Act(n, x => x.Type, type => type(text));

    public void Pick(int n, int index) => Act(n, x => x.Pick, pick => pick(index));

    /// <summary>The back button.</summary>
    public void Back() => ui.Invoke(() => ((IWindow)window).BackButtonClicked());

    /// <summary>The navigation bar's side-menu button: there while the shell's flyout is enabled and the page shows its navigation bar.</summary>
    public void Menu() => ui.Invoke(() =>
    {
        if (window.Page is not Shell { FlyoutBehavior: FlyoutBehavior.Flyout, CurrentPage: Page page } shell || !Shell.GetNavBarIsVisible(page))
            throw new ArgumentException("this page has no side-menu button");
        shell.FlyoutIsPresented = true;
    });

    /// <summary>The alert, action sheet or prompt waiting for its answer, or null.</summary>
    public string? Dialog
    {
        get
        {
            lock (dialogs)
                return dialogs.Count > 0 ? dialogs.Peek().Text : null;
        }
    }

    /// <summary>
    /// Answers the waiting dialog: a choice by its number or its text (an alert takes anything else as
    /// its cancel), a prompt the text itself (empty: cancelled).
    /// </summary>
    public void Answer(string line)
    {
        (string Text, string[]? Choices, TaskCompletionSource<string?> Answer) dialog;
        lock (dialogs)
            dialog = dialogs.Dequeue();
        string? answer = line.Trim();
        if (dialog.Choices != null)
            answer = int.TryParse(answer, out int i) && i >= 1 && i <= dialog.Choices.Length ? dialog.Choices[i - 1]
                : dialog.Choices.FirstOrDefault(x => string.Equals(x, answer, StringComparison.OrdinalIgnoreCase)) ?? dialog.Choices[^1];
        dialog.Answer.SetResult(answer == "" ? null : answer);
    }

    /// <summary>Waits until the screen has not changed for quiet, a dialog waits or max has passed; returns the screen.</summary>
    public string Settle(int quietMs = 600, int maxMs = 15000)
    {
        string last = Read();
        var changed = DateTime.UtcNow;
        for (var start = DateTime.UtcNow; DateTime.UtcNow - start < TimeSpan.FromMilliseconds(maxMs) && Dialog == null;)
        {
            Thread.Sleep(100);
            string now = Read();
            if (now != last)
                (last, changed) = (now, DateTime.UtcNow);
            else if (DateTime.UtcNow - changed >= TimeSpan.FromMilliseconds(quietMs))
                break;
        }
        return last;
    }

    /// <summary>Waits until the screen or the waiting dialog holds text; returns the screen (throws after seconds).</summary>
    public async Task<string> WaitForAsync(string text, int seconds = 20)
    {
        for (var start = DateTime.UtcNow; DateTime.UtcNow - start < TimeSpan.FromSeconds(seconds); await Task.Delay(100))
        {
            string now = Read();
            if (now.Contains(text) || Dialog?.Contains(text) == true)
                return now;
        }
        throw new TimeoutException($"\"{text}\" not shown; the screen is:{Environment.NewLine}{Read()}{Environment.NewLine}dialog: {Dialog}");
    }

    /// <summary>
    /// The app leaves the screen and ends, as when the user closes it: its UI thread stops and what
    /// its work still does reaches neither the phone's storage nor a later start. The dispatcher, the
    /// current application and the default culture the app set (es-ES) are again those from before Start.
    /// </summary>
    public void Quit()
    {
        ui.Invoke(() =>
        {
            ((IWindow)window).Deactivated();
            ((IWindow)window).Stopped();
            ((IWindow)window).Destroying();
        });
        ui.Stop();
        device.Dispose();
        DispatcherProvider.SetCurrent(before.Dispatchers);
        Application.Current = before.App;
        (CultureInfo.DefaultThreadCurrentCulture, CultureInfo.DefaultThreadCurrentUICulture) = (before.Culture, before.UICulture);
    }

    void Act<T>(int n, Func<Screen.Line, T?> action, Action<T> run) where T : Delegate
    {
        if (n < 1 || n > screen.Elements.Count)
            throw new ArgumentException($"no element {n}");
        T what = action(screen.Elements[n - 1]) ?? throw new ArgumentException($"element {n} can't do that: {screen.Elements[n - 1].Text}");
        ui.Invoke(() => run(what));
    }

    Task<string?> Ask(string text, string[]? choices)
    {
        var answer = new TaskCompletionSource<string?>(TaskCreationOptions.RunContinuationsAsynchronously);
        if (choices != null)
            text += "  " + string.Join("  ", choices.Select((x, i) => $"{i + 1}) {x}"));
        lock (dialogs)
            dialogs.Enqueue((text, choices, answer));
        Console.Out.WriteLine(text);
        return answer.Task;
    }

    /// <summary>
    /// Pages raise alerts through their window's alert manager, whose subscription would be the
    /// platform's: here it is MAUI's delegate subscription over Ask (both internal).
    /// </summary>
    void SubscribeDialogs()
    {
        Func<Page, AlertArguments, Task<bool>> alert = async (_, a) =>
        {
            string?[] choices = { a.Accept, a.Cancel };
            string? answer = await Ask($"[alert] {a.Title}: {a.Message}", choices.Where(x => x != null).ToArray()!);
            return a.Accept != null && answer == a.Accept;
        };
        Func<Page, ActionSheetArguments, Task<string>> sheet = async (_, a) =>
            (await Ask($"[action sheet] {a.Title}", a.Buttons.Append(a.Destruction).Append(a.Cancel).Where(x => x != null).ToArray()))!;
        Func<Page, PromptArguments, Task<string>> prompt = async (_, a) =>
            (await Ask($"[prompt] {a.Title}: {a.Message}", null))!;

        Assembly maui = typeof(Window).Assembly;
        Type subscription = maui.GetType("Microsoft.Maui.Controls.Platform.IAlertManagerSubscription")!;
        // What the delegates don't take (a page's busy indicator) goes to a subscription that shows nothing.
        object nothing = DispatchProxy.Create(subscription, typeof(NoSubscription));
        Delegate none = Expression.Lambda(typeof(Func<>).MakeGenericType(subscription), Expression.Constant(nothing, subscription)).Compile();
        object delegates = Activator.CreateInstance(maui.GetType("Microsoft.Maui.Controls.Platform.DelegateAlertSubscription")!, Hidden | BindingFlags.Public, null,
            new object[] { alert, sheet, prompt, none }, null)!;
        object manager = typeof(Window).GetProperty("AlertManager", Hidden)!.GetValue(window)!;
        manager.GetType().GetField("_subscription", Hidden)!.SetValue(manager, delegates);
    }

    /// <summary>The platform builds the page of the shell's current item when it shows it.</summary>
    static Page? Realize(Shell shell) => (shell.CurrentItem?.CurrentItem?.CurrentItem as IShellContentController)?.GetOrCreateContent();

    /// <summary>
    /// The platform takes the page of a shell item off the screen when another item is shown and puts
    /// it back when its item is shown again: its elements get Unloaded, and later Loaded again.
    /// </summary>
    void Reshow(Shell shell)
    {
        Page? page = Realize(shell);
        if (page == itemPage)
            return;
        if (itemPage != null && away.Add(itemPage))
            Send(itemPage, "SendUnloaded");
        if (page != null && away.Remove(page))
            Send(page, "SendLoaded");
        itemPage = page;
    }

    static void Send(IVisualTreeElement node, string method)
    {
        if (node is VisualElement element)
            typeof(VisualElement).GetMethod(method, Hidden, new[] { typeof(bool) })!.Invoke(element, new object[] { false });
        foreach (IVisualTreeElement child in node.GetVisualChildren())
            Send(child, method);
    }

    /// <summary>Pages show their alerts only once the platform has them; here every page the window gets has.</summary>
    static void Enable(Page? page)
    {
        if (page != null && !page.IsPlatformEnabled)
            typeof(VisualElement).GetProperty(nameof(VisualElement.IsPlatformEnabled))!.SetValue(page, true);
    }

    /// <summary>Android's sizes of the named font sizes ("Large", "Header", ...), in sp.</summary>
    sealed class NamedFontSizes : IFontNamedSizeService
    {
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small or NamedSize.Default => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Body or NamedSize.Subtitle => 16, NamedSize.Caption => 12, NamedSize.Title => 24, NamedSize.Header => 96, _ => 14,
        };
    }

    public class NoSubscription : DispatchProxy
    {
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) => null;
    }

    sealed class WindowStandIn() : ElementHandler<IWindow, object>(new PropertyMapper<IWindow, WindowStandIn>(), null)
    {
        protected override object CreatePlatformElement() => new();
    }
}
