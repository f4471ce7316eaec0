// Part of the phone stand-in: the phone's UI thread. A single-threaded loop pumps posted work
// (awaits, BeginInvokeOnMainThread) and runs StartTimer timers on a clock that only moves when
// told to, so tests move time forward instead of waiting.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Phone
{
    public class MainLoop : SynchronizationContext
    {
        class Timer { public TimeSpan Due, Interval; public Func<bool> Callback; }

        readonly BlockingCollection<(SendOrPostCallback, object)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly List<Timer> _timers = new List<Timer>();
        int _operations;

        public MainLoop()
        {
            Thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
        }

        public Thread Thread { get; }
        public TimeSpan Clock { get; private set; }

        public override void Post(SendOrPostCallback d, object state) => _queue.Add((d, state));

        public override void Send(SendOrPostCallback d, object state) => d(state);

        // async void methods count as work under way until they end.
        public override void OperationStarted() => Interlocked.Increment(ref _operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (_timers)
                _timers.Add(new Timer { Due = Clock + interval, Interval = interval, Callback = callback });
        }

        /// <summary>Runs posted work until none is queued and no async void method is under way.</summary>
        public void RunUntilIdle(int timeoutMs = 15000)
        {
            var end = Environment.TickCount64 + timeoutMs;
            while (true)
            {
                while (_queue.TryTake(out var work))
                    work.Item1(work.Item2);
                if (Volatile.Read(ref _operations) <= 0)
                    return;
                var left = end - Environment.TickCount64;
                if (left <= 0)
                    throw new TimeoutException("the main loop is still busy");
                if (_queue.TryTake(out var next, (int)Math.Min(left, 50)))
                    next.Item1(next.Item2);
            }
        }

        /// <summary>Moves the clock forward, firing each timer that falls due on the way.</summary>
        public void Advance(TimeSpan time)
        {
            var target = Clock + time;
            while (true)
            {
                Timer timer;
                lock (_timers)
                    timer = _timers.Where(t => t.Due <= target).OrderBy(t => t.Due).FirstOrDefault();
                if (timer == null)
                    break;
                Clock = timer.Due;
                if (timer.Callback())
                    timer.Due += timer.Interval;
                else
                    lock (_timers) _timers.Remove(timer);
                RunUntilIdle();
            }
            Clock = target;
        }
    }
}
