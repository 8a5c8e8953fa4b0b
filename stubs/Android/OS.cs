// Stand-in for Android.OS: Bundle, Message and the main thread's Looper.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    /// <summary>
    /// Saved state handed to an activity; the app only passes it on.
    /// </summary>
    public class Bundle
    {
    }

    public class Message
    {
        public object Obj { get; set; }

        public static Message Obtain() => new Message();
    }

    /// <summary>
    /// The main thread and its message loop: work posted to it runs there in order, awaits in app
    /// code resume on it through its SynchronizationContext, and delayed work ticks there too.
    /// </summary>
    public sealed class Looper : SynchronizationContext
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        readonly List<Timer> _timers = new List<Timer>();
        readonly Thread _thread;

        public static Looper MainLooper { get; private set; }

        Looper()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        /// <summary>
        /// Starts a new main thread; the one before it, if any, stops with all its pending work.
        /// </summary>
        public static Looper PrepareMainLooper()
        {
            MainLooper?.Quit();
            return MainLooper = new Looper();
        }

        public bool IsCurrentThread => Thread.CurrentThread == _thread;

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine($"Unhandled exception on the main thread: {e}");
                }
            }
        }

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Run(() => { d(state); return 0; });

        public override SynchronizationContext CreateCopy() => this;

        public void Post(Action action)
        {
            try
            {
                _queue.Add(action);
            }
            catch (InvalidOperationException)
            {
                // The loop has quit: work for it is dropped, as in a process that has ended.
            }
        }

        public void PostDelayed(Action action, TimeSpan delay)
        {
            lock (_timers)
            {
                Timer timer = null;
                timer = new Timer(_ =>
                {
                    lock (_timers) _timers.Remove(timer);
                    timer.Dispose();
                    Post(action);
                });
                _timers.Add(timer);
                timer.Change(delay, Timeout.InfiniteTimeSpan);
            }
        }

        /// <summary>
        /// Runs func on the main thread and waits for its result; an exception is thrown here.
        /// </summary>
        public T Run<T>(Func<T> func)
        {
            if (IsCurrentThread)
                return func();
            var result = new System.Threading.Tasks.TaskCompletionSource<T>();
            Post(() =>
            {
                try { result.SetResult(func()); }
                catch (Exception e) { result.SetException(e); }
            });
            return result.Task.GetAwaiter().GetResult();
        }

        public void Quit()
        {
            lock (_timers)
            {
                _timers.ForEach(t => t.Dispose());
                _timers.Clear();
            }
            _queue.CompleteAdding();
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute
    {
    }
}
