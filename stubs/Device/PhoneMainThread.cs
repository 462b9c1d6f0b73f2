// Stand-in for the phone's main thread (Essentials' MainThread): the app's dispatcher, or the calling thread while there is none.
namespace Stubs.Device;

static class PhoneMainThread
{
    static IDispatcher? Dispatcher => Application.Current?.Dispatcher ?? Microsoft.Maui.Dispatching.Dispatcher.GetForCurrentThread();

    public static bool IsMainThread() => Dispatcher is not IDispatcher dispatcher || !dispatcher.IsDispatchRequired;

    /// <summary>Work of a closed app reaches no main thread.</summary>
    public static void BeginInvoke(Action action)
    {
        if (PhoneDevice.Closed)
            return;
        if (Dispatcher is IDispatcher dispatcher)
            dispatcher.Dispatch(action);
        else
            action();
    }
}
