// Stand-in for Windows.UI.Core (WinRT): the UI thread's dispatcher queue and window activation types.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.UI.Core
{
    public delegate void DispatchedHandler();

    public enum CoreDispatcherPriority
    {
        Normal = 0
    }

    public enum CoreWindowActivationState
    {
        CodeActivated = 0,
        Deactivated = 1
    }

    public sealed class WindowActivatedEventArgs
    {
        internal WindowActivatedEventArgs(CoreWindowActivationState state)
        {
            WindowActivationState = state;
        }

        public CoreWindowActivationState WindowActivationState { get; private set; }
    }

    public sealed class CoreDispatcher
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private Thread _thread;

        internal static CoreDispatcher Main { get; set; }

        public bool HasThreadAccess
        {
            get { return Thread.CurrentThread == _thread; }
        }

        public IAsyncAction RunAsync(CoreDispatcherPriority priority, DispatchedHandler agileCallback)
        {
            var done = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try
                {
                    agileCallback();
                    done.SetResult(null);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task.AsAsyncAction();
        }

        internal void Post(Action action)
        {
            if (!_queue.IsAddingCompleted)
            {
                try
                {
                    _queue.Add(action);
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        internal Thread Start(Action first)
        {
            _thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(this));
                Post(first);
                foreach (var action in _queue.GetConsumingEnumerable())
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        Windows.UI.Xaml.Application.ReportUnhandled(e);
                    }
                }
            });
            _thread.IsBackground = true;
            _thread.Name = "UI";
            _thread.Start();
            return _thread;
        }

        internal void Shutdown()
        {
            _queue.CompleteAdding();
            if (_thread != null && !HasThreadAccess)
            {
                _thread.Join(5000);
            }
        }
    }

    internal sealed class DispatcherSynchronizationContext : SynchronizationContext
    {
        private readonly CoreDispatcher _dispatcher;

        public DispatcherSynchronizationContext(CoreDispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            _dispatcher.Post(() => d(state));
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }
    }
}
