// Stand-in for the phone's main (UI) thread and MAUI's dispatcher on it: one thread running a
// SynchronizationContext loop. It counts queued work and running async void handlers, so a caller can
// wait until the app is idle, and it turns an exception escaping a handler into a crash, as on a phone.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace PhoneStandIn;

public sealed class UiThread : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<(SendOrPostCallback Callback, object State)> queue = new();
    readonly Thread thread;
    int queued;
    int operations;

    public UiThread()
    {
        thread = new Thread(Run) { IsBackground = true, Name = "ui" };
        thread.Start();
    }

    /// <summary>The exception that escaped the app's code, if any; the phone has stopped then.</summary>
    public Exception Crash { get; private set; }
    public event Action<Exception> Crashed;

    public bool IsStopped => queue.IsAddingCompleted;

    void Run()
    {
        SetSynchronizationContext(this);
        // The stand-in phone's regional format, so numbers read the same on every machine.
        Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        foreach (var (callback, state) in queue.GetConsumingEnumerable())
        {
            try
            {
                callback(state);
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
            finally
            {
                Interlocked.Decrement(ref queued);
            }
        }
    }

    /// <summary>An exception escaped the app's code: the app crashes and the thread stops.</summary>
    public void Fail(Exception ex)
    {
        if (Crash != null) return;
        Crash = ex;
        queue.CompleteAdding();
        Crashed?.Invoke(ex);
    }

    public override void Post(SendOrPostCallback d, object state)
    {
        if (queue.IsAddingCompleted) return;
        Interlocked.Increment(ref queued);
        try
        {
            queue.Add((d, state));
        }
        catch (InvalidOperationException)
        {
            Interlocked.Decrement(ref queued);
        }
    }

    /// <summary>Runs d on the UI thread and waits for it; its exception is thrown to the caller.</summary>
    public override void Send(SendOrPostCallback d, object state)
    {
        if (Thread.CurrentThread == thread)
        {
            d(state);
            return;
        }
        Exception error = null;
        using var done = new ManualResetEventSlim();
        Post(_ =>
        {
            try { d(state); }
            catch (Exception ex) { error = ex; }
            finally { done.Set(); }
        }, null);
        while (!done.Wait(50))
        {
            if (IsStopped) throw new InvalidOperationException("The phone's UI thread has stopped.", Crash);
        }
        if (error != null) throw error;
    }

    public override SynchronizationContext CreateCopy() => this;
    public override void OperationStarted() => Interlocked.Increment(ref operations);
    public override void OperationCompleted() => Interlocked.Decrement(ref operations);

    /// <summary>
    /// Waits until no UI work is queued and no async handler is still running, or until
    /// <paramref name="isWaitingForUser"/> says the app waits for the user (an alert on screen).
    /// </summary>
    public void WaitIdle(Func<bool> isWaitingForUser, TimeSpan timeout)
    {
        var end = DateTime.UtcNow + timeout;
        int calm = 0;
        while (!IsStopped && DateTime.UtcNow < end)
        {
            bool idle = Volatile.Read(ref queued) == 0 && (Volatile.Read(ref operations) == 0 || isWaitingForUser());
            calm = idle ? calm + 1 : 0;
            // Idle twice in a row, a little apart, so a continuation about to be posted is seen.
            if (calm == 3) return;
            Thread.Sleep(15);
        }
        if (!IsStopped) throw new TimeoutException("The app did not become idle in " + timeout.TotalSeconds + " s.");
    }

    public void Stop() => queue.CompleteAdding();

    // MAUI's dispatcher, running on this thread.
    public bool IsDispatchRequired => Thread.CurrentThread != thread;

    public bool Dispatch(Action action)
    {
        Post(_ => action(), null);
        return !IsStopped;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return !IsStopped;
    }

    public IDispatcherTimer CreateTimer() => new Timer(this);

    public IDispatcher GetForCurrentThread() => this;

    sealed class Timer : IDispatcherTimer
    {
        readonly UiThread ui;
        System.Threading.Timer timer;

        public Timer(UiThread ui) => this.ui = ui;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer != null;
        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            timer = new System.Threading.Timer(_ => ui.Dispatch(() =>
            {
                if (!IsRepeating) Stop();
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
