// Stand-in for Android's main looper and MAUI's Android dispatcher: one UI thread that runs posted work
// in order, with timers; what a callback throws is raised as Android raises it.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace Android.StandIn
{
    public sealed class Looper
    {
        static readonly Lazy<Looper> s_main = new(() => new Looper());

        readonly BlockingCollection<Action> _queue = new();
        readonly Thread _thread;
        int _pending;
        long _lastWorkTicks = Environment.TickCount64;

        Looper()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public static Looper Main => s_main.Value;

        public bool IsCurrent => Thread.CurrentThread == _thread;

        public void Post(Action action)
        {
            Interlocked.Increment(ref _pending);
            _queue.Add(action);
        }

        /// <summary>Runs the function on the UI thread and waits for its result.</summary>
        public T Run<T>(Func<T> function)
        {
            if (IsCurrent)
                return function();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try
                {
                    done.SetResult(function());
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        /// <summary>Waits until no work has been posted or run for the quiet time.</summary>
        public void WaitUntilIdle(int quietMilliseconds, int maxMilliseconds)
        {
            var start = Environment.TickCount64;
            while (Environment.TickCount64 - start < maxMilliseconds)
            {
                if (Volatile.Read(ref _pending) == 0 && Environment.TickCount64 - Interlocked.Read(ref _lastWorkTicks) >= quietMilliseconds)
                    return;
                Thread.Sleep(20);
            }
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Phone.OnUncaughtException(ex);
                }
                finally
                {
                    Interlocked.Exchange(ref _lastWorkTicks, Environment.TickCount64);
                    Interlocked.Decrement(ref _pending);
                }
            }
        }
    }

    sealed class LooperSynchronizationContext : SynchronizationContext
    {
        readonly Looper _looper;

        public LooperSynchronizationContext(Looper looper) => _looper = looper;

        public override void Post(SendOrPostCallback d, object? state) => _looper.Post(() => d(state));

        public override void Send(SendOrPostCallback d, object? state) => _looper.Run(() =>
        {
            d(state);
            return true;
        });

        public override SynchronizationContext CreateCopy() => this;
    }

    sealed class LooperDispatcher : IDispatcher, IDispatcherProvider
    {
        public static LooperDispatcher Instance { get; } = new();

        public bool IsDispatchRequired => !Looper.Main.IsCurrent;

        public bool Dispatch(Action action)
        {
            Looper.Main.Post(action);
            // Always reports true, whereas MAUI's Android dispatcher returns what Android's
            // Handler.Post returns, which is false once the looper is quitting.
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            Task.Delay(delay).ContinueWith(_ => Looper.Main.Post(action));
            return true;
        }

        public IDispatcherTimer CreateTimer() => new LooperTimer();

        /// <summary>
        /// Gives this dispatcher on any thread, whereas MAUI's Android dispatcher gives null on a
        /// thread that is not the main looper's.
        /// </summary>
        public IDispatcher GetForCurrentThread() => this;
    }

    sealed class LooperTimer : IDispatcherTimer
    {
        static readonly List<LooperTimer> s_running = new();

        Timer? _timer;

        /// <summary>Stops every timer, as the app's process ends.</summary>
        public static void StopAll()
        {
            lock (s_running)
            {
                foreach (var timer in s_running.ToList())
                    timer.Stop();
            }
        }

        public TimeSpan Interval { get; set; }

        public bool IsRepeating { get; set; } = true;

        public bool IsRunning => _timer != null;

        public event EventHandler? Tick;

        public void Start()
        {
            Stop();
            lock (s_running)
                s_running.Add(this);
            _timer = new Timer(_ => Looper.Main.Post(OnTick), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
            lock (s_running)
                s_running.Remove(this);
        }

        void OnTick()
        {
            if (_timer == null)
                return;
            if (!IsRepeating)
                Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
