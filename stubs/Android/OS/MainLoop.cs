// Stand-in for Android's main Looper: the one UI thread. Work posted to it runs in order, and its
// SynchronizationContext makes awaits in UI code resume on it, as on a phone. Hosts and tests run
// on their own threads and wait for it to go idle (nothing queued, no HTTP request in flight).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public static class MainLoop
    {
        static readonly object Gate = new object();
        static readonly Queue<Action> Queue = new Queue<Action>();
        static bool running;
        static bool idleDone = true;
        static int operations;
        static int requests;
        static DateTime lastActivity = DateTime.UtcNow;

        public static Thread MainThread { get; private set; }

        public static SynchronizationContext Context { get; } = new LoopContext();

        public static bool IsMainThread => Thread.CurrentThread == MainThread;

        /// <summary>
        /// Exceptions that escaped posted work (a phone would crash); each is printed to Console.Error.
        /// </summary>
        public static List<Exception> Errors { get; } = new List<Exception>();

        /// <summary>
        /// Dialogs open: the app waits for a person, so pending async work does not count as busy.
        /// </summary>
        public static int WaitingForUser;

        /// <summary>
        /// Raised on the main thread each time the queue drains (the layout pass, the screen).
        /// </summary>
        public static event Action Idle;

        public static void Start()
        {
            lock (Gate)
            {
                if (MainThread != null)
                    return;
                MainThread = new Thread(Loop) { IsBackground = true, Name = "main" };
            }
            DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
            MainThread.Start();
        }

        public static void Post(Action action)
        {
            lock (Gate)
            {
                Queue.Enqueue(action);
                lastActivity = DateTime.UtcNow;
                Monitor.PulseAll(Gate);
            }
        }

        /// <summary>
        /// Runs the function on the main thread and returns its result (waits when called elsewhere).
        /// </summary>
        public static T Invoke<T>(Func<T> func)
        {
            if (IsMainThread)
                return func();
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { result = func(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                throw error;
            return result;
        }

        public static void Invoke(Action action)
        {
            Invoke(() => { action(); return 0; });
        }

        /// <summary>
        /// Waits until nothing is queued or running and the loop has been quiet for a moment
        /// (longer while async handlers are still awaiting something). False on timeout.
        /// </summary>
        public static bool WaitIdle(TimeSpan timeout)
        {
            var deadline = DateTime.UtcNow + timeout;
            lock (Gate)
            {
                while (true)
                {
                    var quiet = operations > 0 && WaitingForUser == 0 ? 300 : 30;
                    if (Queue.Count == 0 && !running && idleDone && requests == 0 && (DateTime.UtcNow - lastActivity).TotalMilliseconds >= quiet)
                        return true;
                    if (DateTime.UtcNow >= deadline)
                        return false;
                    Monitor.Wait(Gate, 10);
                }
            }
        }

        /// <summary>
        /// Checks the condition on the main thread until it holds. False on timeout.
        /// </summary>
        public static bool RunUntil(Func<bool> condition, TimeSpan timeout)
        {
            var deadline = DateTime.UtcNow + timeout;
            while (!Invoke(condition))
            {
                if (DateTime.UtcNow >= deadline)
                    return false;
                Thread.Sleep(20);
            }
            return true;
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            while (true)
            {
                Action next = null;
                lock (Gate)
                {
                    while (Queue.Count == 0 && idleDone)
                        Monitor.Wait(Gate);
                    if (Queue.Count > 0)
                        next = Queue.Dequeue();
                    running = true;
                }
                if (next != null)
                {
                    lock (Gate)
                        idleDone = false;
                    Run(next);
                }
                else
                {
                    Run(() => Idle?.Invoke());
                    lock (Gate)
                        idleDone = Queue.Count == 0;
                }
                lock (Gate)
                {
                    running = false;
                    lastActivity = DateTime.UtcNow;
                    Monitor.PulseAll(Gate);
                }
            }
        }

        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                lock (Errors)
                    Errors.Add(e);
                Console.Error.WriteLine("[crash] " + e);
            }
        }

        // Counts HTTP requests in flight, from System.Net.Http's diagnostic events.
        class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(this, name => name == "System.Net.Http.Request" || name == "System.Net.Http.Response");
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                lock (Gate)
                {
                    requests += e.Key == "System.Net.Http.Request" ? 1 : -1;
                    lastActivity = DateTime.UtcNow;
                    Monitor.PulseAll(Gate);
                }
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }
        }

        class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                MainLoop.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                Invoke(() => d(state));
            }

            public override void OperationStarted()
            {
                Interlocked.Increment(ref operations);
            }

            public override void OperationCompleted()
            {
                Interlocked.Decrement(ref operations);
                lock (Gate)
                {
                    lastActivity = DateTime.UtcNow;
                    Monitor.PulseAll(Gate);
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
