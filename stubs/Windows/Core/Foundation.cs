// Stand-in for Windows.Foundation (WinRT): async operations over Task, geometry and event delegates.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

    public interface IAsyncInfo
    {
        void Cancel();
    }

    public interface IAsyncAction : IAsyncInfo
    {
    }

    public interface IAsyncOperation<TResult> : IAsyncInfo
    {
    }

    public interface IAsyncOperationWithProgress<TResult, TProgress> : IAsyncInfo
    {
    }

    internal class TaskAsyncInfo : IAsyncInfo
    {
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();

        public Task Task { get; protected set; }

        public CancellationToken Token => cancel.Token;

        public void Cancel()
        {
            cancel.Cancel();
        }

        protected static Task Start(Func<Task> body)
        {
            try
            {
                return body() ?? Task.CompletedTask;
            }
            catch (OperationCanceledException e)
            {
                return Task.FromCanceled(Canceled(e));
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }

        protected static Task<TResult> Start<TResult>(Func<Task<TResult>> body)
        {
            try
            {
                return body() ?? Task.FromResult(default(TResult));
            }
            catch (OperationCanceledException e)
            {
                return Task.FromCanceled<TResult>(Canceled(e));
            }
            catch (Exception e)
            {
                return Task.FromException<TResult>(e);
            }
        }

        private static CancellationToken Canceled(OperationCanceledException e)
        {
            return e.CancellationToken.IsCancellationRequested ? e.CancellationToken : new CancellationToken(true);
        }
    }

    internal sealed class TaskAsyncAction : TaskAsyncInfo, IAsyncAction
    {
        public TaskAsyncAction(Func<CancellationToken, Task> body)
        {
            Task = Start(() => body(Token));
        }
    }

    internal sealed class TaskAsyncOperation<TResult> : TaskAsyncInfo, IAsyncOperation<TResult>
    {
        public TaskAsyncOperation(Func<CancellationToken, Task<TResult>> body)
        {
            Task = Start(() => body(Token));
        }
    }

    internal sealed class TaskAsyncOperationWithProgress<TResult, TProgress> : TaskAsyncInfo, IAsyncOperationWithProgress<TResult, TProgress>, IProgress<TProgress>
    {
        private readonly List<IProgress<TProgress>> listeners = new List<IProgress<TProgress>>();

        public TaskAsyncOperationWithProgress(Func<CancellationToken, IProgress<TProgress>, Task<TResult>> body)
        {
            Task = Start(() => body(Token, this));
        }

        public void Listen(IProgress<TProgress> progress)
        {
            lock (listeners)
            {
                listeners.Add(progress);
            }
        }

        void IProgress<TProgress>.Report(TProgress value)
        {
            IProgress<TProgress>[] current;
            lock (listeners)
            {
                current = listeners.ToArray();
            }
            foreach (var listener in current)
            {
                listener.Report(value);
            }
        }
    }

    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }

    public struct Rect
    {
        public Rect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }
    }
}

namespace Windows.Foundation.Collections
{
    public interface IPropertySet : IDictionary<string, object>
    {
    }

    public class ValueSet : Dictionary<string, object>, IPropertySet
    {
    }
}

