// Stand-in for the device's UI thread: a single-threaded dispatcher whose queue and timers run
// only while its loop runs.
using System.Diagnostics;
using Microsoft.Maui.Dispatching;

namespace MauiHost;

public sealed class LoopDispatcher : SynchronizationContext, IDispatcher
{
    [ThreadStatic]
    private static LoopDispatcher? s_current;

    private readonly Thread _thread = Thread.CurrentThread;
    private readonly Stopwatch _clock = Stopwatch.StartNew();
    private readonly List<(TimeSpan Due, Action Action)> _queue = [];

    /// <summary>Makes this the dispatcher of the calling thread, which runs its loop.</summary>
    public LoopDispatcher()
    {
        s_current = this;
        DispatcherProvider.SetCurrent(Provider.Instance);
    }

    public bool IsDispatchRequired => Thread.CurrentThread != _thread;

    public bool Dispatch(Action action) => DispatchDelayed(TimeSpan.Zero, action);

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        lock (_queue)
        {
            _queue.Add((_clock.Elapsed + delay, action));
        }

        return true;
    }

    public IDispatcherTimer CreateTimer() => new LoopTimer(this);

    public override void Post(SendOrPostCallback d, object? state) => Dispatch(() => d(state));

    /// <summary>
    /// Runs due work in the order it fell due until <paramref name="duration"/> has passed,
    /// calling <paramref name="afterWork"/> after each batch.
    /// </summary>
    public void Run(TimeSpan duration, Action afterWork)
    {
        SynchronizationContext? previous = Current;
        SetSynchronizationContext(this);
        try
        {
            TimeSpan end = _clock.Elapsed + duration;
            do
            {
                List<(TimeSpan Due, Action Action)> due;
                lock (_queue)
                {
                    TimeSpan now = _clock.Elapsed;
                    due = _queue.Where(w => w.Due <= now).OrderBy(w => w.Due).ToList();
                    _queue.RemoveAll(w => w.Due <= now);
                }

                foreach (var work in due)
                {
                    work.Action();
                }

                if (due.Count > 0)
                {
                    afterWork();
                }
                else
                {
                    Thread.Sleep(1);
                }
            }
            while (_clock.Elapsed < end);
        }
        finally
        {
            SetSynchronizationContext(previous);
        }
    }

    private sealed class Provider : IDispatcherProvider
    {
        public static readonly Provider Instance = new();

        public IDispatcher? GetForCurrentThread() => s_current;
    }

    private sealed class LoopTimer(LoopDispatcher dispatcher) : IDispatcherTimer
    {
        private int _generation;

        public TimeSpan Interval { get; set; }

        public bool IsRepeating { get; set; } = true;

        public bool IsRunning { get; private set; }

        public event EventHandler? Tick;

        public void Start()
        {
            if (IsRunning)
            {
                return;
            }

            IsRunning = true;
            Schedule(++_generation);
        }

        public void Stop()
        {
            IsRunning = false;
            _generation++;
        }

        private void Schedule(int generation) => dispatcher.DispatchDelayed(Interval, () =>
        {
            if (!IsRunning || generation != _generation)
            {
                return;
            }

            if (!IsRepeating)
            {
                IsRunning = false;
            }

            Tick?.Invoke(this, EventArgs.Empty);
            if (IsRunning && generation == _generation)
            {
                Schedule(generation);
            }
        });
    }
}
