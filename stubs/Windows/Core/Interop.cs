// Stand-in for the .NET WinRT interop extensions (System.Runtime.WindowsRuntime): Task bridges for WinRT async operations.
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;

namespace System
{
    public static class WindowsRuntimeSystemExtensions
    {
        public static Task AsTask(this IAsyncAction source)
        {
            return AsTask(source, CancellationToken.None);
        }

        public static Task AsTask(this IAsyncAction source, CancellationToken cancellationToken)
        {
            return Bind(source, cancellationToken);
        }

        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source)
        {
            return AsTask(source, CancellationToken.None);
        }

        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source, CancellationToken cancellationToken)
        {
            return (Task<TResult>)Bind(source, cancellationToken);
        }

        public static Task<TResult> AsTask<TResult, TProgress>(this IAsyncOperationWithProgress<TResult, TProgress> source)
        {
            return AsTask(source, CancellationToken.None, null);
        }

        public static Task<TResult> AsTask<TResult, TProgress>(this IAsyncOperationWithProgress<TResult, TProgress> source, IProgress<TProgress> progress)
        {
            return AsTask(source, CancellationToken.None, progress);
        }

        public static Task<TResult> AsTask<TResult, TProgress>(this IAsyncOperationWithProgress<TResult, TProgress> source, CancellationToken cancellationToken, IProgress<TProgress> progress)
        {
            if (progress != null)
            {
                ((TaskAsyncOperationWithProgress<TResult, TProgress>)source).Listen(progress);
            }
            return (Task<TResult>)Bind(source, cancellationToken);
        }

        public static TaskAwaiter GetAwaiter(this IAsyncAction source)
        {
            return AsTask(source).GetAwaiter();
        }

        public static TaskAwaiter<TResult> GetAwaiter<TResult>(this IAsyncOperation<TResult> source)
        {
            return AsTask(source).GetAwaiter();
        }

        public static TaskAwaiter<TResult> GetAwaiter<TResult, TProgress>(this IAsyncOperationWithProgress<TResult, TProgress> source)
        {
            return AsTask(source).GetAwaiter();
        }

        public static IAsyncAction AsAsyncAction(this Task source)
        {
            return new TaskAsyncAction(token => source);
        }

        public static IAsyncOperation<TResult> AsAsyncOperation<TResult>(this Task<TResult> source)
        {
            return new TaskAsyncOperation<TResult>(token => source);
        }

        private static Task Bind(IAsyncInfo source, CancellationToken cancellationToken)
        {
            var info = (TaskAsyncInfo)source;
            if (cancellationToken.CanBeCanceled)
            {
                cancellationToken.Register(info.Cancel);
            }
            return info.Task;
        }
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    public static class AsyncInfo
    {
        public static IAsyncAction Run(Func<CancellationToken, Task> taskProvider)
        {
            return new TaskAsyncAction(taskProvider);
        }

        public static IAsyncOperation<TResult> Run<TResult>(Func<CancellationToken, Task<TResult>> taskProvider)
        {
            return new TaskAsyncOperation<TResult>(taskProvider);
        }

        public static IAsyncOperationWithProgress<TResult, TProgress> Run<TResult, TProgress>(Func<CancellationToken, IProgress<TProgress>, Task<TResult>> taskProvider)
        {
            return new TaskAsyncOperationWithProgress<TResult, TProgress>(taskProvider);
        }
    }
}
