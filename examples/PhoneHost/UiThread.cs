// The phone's UI thread: one thread that runs the app's dispatched work and async continuations in order.
using System.Collections.Concurrent;
using Stubs.Device;

namespace PhoneHost;

sealed class UiThread : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<Action> queue = new();
    readonly CancellationTokenSource stopped = new();
    readonly Thread thread;

    /// <summary>A new thread, of the start of the phone that the calling code belongs to.</summary>
    public UiThread()
    {
        thread = new Thread(Run) { IsBackground = true, Name = "UI" };
        thread.Start();
    }

    void Run()
    {
        SetSynchronizationContext(this);
        try
        {
            foreach (Action action in queue.GetConsumingEnumerable(stopped.Token))
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // What would crash the app on a phone is shown and the phone goes on.
                    Console.Error.WriteLine("[app error] " + ex);
                }
            }
        }
        catch (OperationCanceledException)
        {
        }
    }

    /// <summary>The app has ended: what it still has queued is dropped and its thread ends once the work running ends.</summary>
    public void Stop()
    {
        stopped.Cancel();
        if (IsDispatchRequired)
            thread.Join();
    }

    /// <summary>Runs func on the UI thread and waits for its result.</summary>
    public T Invoke<T>(Func<T> func)
    {
        if (!IsDispatchRequired)
            return func();
        var done = new TaskCompletionSource<T>();
        queue.Add(() =>
        {
            try
            {
                done.SetResult(func());
            }
            catch (Exception ex)
            {
                done.SetException(ex);
            }
        });
        return done.Task.WaitAsync(stopped.Token).GetAwaiter().GetResult();
    }

    public void Invoke(Action action) => Invoke(() => { action(); return 0; });

    public override void Post(SendOrPostCallback d, object? state) => Dispatch(() => d(state));

    public override void Send(SendOrPostCallback d, object? state) => Invoke(() => d(state));

    public override SynchronizationContext CreateCopy() => this;

    public bool IsDispatchRequired => Thread.CurrentThread != thread;

    /// <summary>Takes no work once stopped, nor any work of a closed app (which a static of the app may lead here).</summary>
    public bool Dispatch(Action action)
    {
        if (stopped.IsCancellationRequested || PhoneDevice.Closed)
            return false;
        queue.Add(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new Timer(this);

    public IDispatcher GetForCurrentThread() => this;

    sealed class Timer(UiThread ui) : IDispatcherTimer
    {
        System.Threading.Timer? timer;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer != null;
        public event EventHandler? Tick;

        public void Start()
        {
            Stop();
            timer = new System.Threading.Timer(_ => ui.Dispatch(() =>
            {
                if (!IsRepeating)
                    Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}
