// Stand-in for Windows.Web.Http and Windows.Networking (WinRT): HTTP client and background downloads over System.Net.Http.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Web.Http.Headers;

namespace Windows.Web.Http
{
    public struct HttpProgress
    {
    }

    public sealed class HttpClient : IDisposable
    {
        private readonly global::System.Net.Http.HttpClient client = new global::System.Net.Http.HttpClient();

        public HttpRequestHeaderCollection DefaultRequestHeaders { get; } = new HttpRequestHeaderCollection();

        public IAsyncOperationWithProgress<string, HttpProgress> GetStringAsync(Uri uri)
        {
            return AsyncInfo.Run<string, HttpProgress>(async (token, progress) =>
            {
                using var response = await SendAsync(uri, HttpCompletionOption.ResponseContentRead, token);
                return await response.Content.ReadAsStringAsync(token);
            });
        }

        public IAsyncOperationWithProgress<IInputStream, HttpProgress> GetInputStreamAsync(Uri uri)
        {
            return AsyncInfo.Run<IInputStream, HttpProgress>(async (token, progress) =>
            {
                var response = await SendAsync(uri, HttpCompletionOption.ResponseHeadersRead, token);
                return new StreamAdapter(await response.Content.ReadAsStreamAsync(token));
            });
        }

        public void Dispose()
        {
            client.Dispose();
        }

        private async Task<HttpResponseMessage> SendAsync(Uri uri, HttpCompletionOption completion, CancellationToken token)
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, uri);
            foreach (var header in DefaultRequestHeaders)
            {
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            var response = await client.SendAsync(request, completion, token);
            if (!response.IsSuccessStatusCode)
            {
                response.Dispose();
                throw new HttpRequestException("Response status code does not indicate success: " + (int)response.StatusCode + ".", null, response.StatusCode);
            }
            return response;
        }
    }
}

namespace Windows.Web.Http.Headers
{
    public sealed class HttpRequestHeaderCollection : Dictionary<string, string>
    {
        internal HttpRequestHeaderCollection()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }
}

namespace Windows.Networking.BackgroundTransfer
{
    public enum BackgroundTransferPriority
    {
        Default
    }

    public enum BackgroundTransferStatus
    {
        Idle = 0,
        Running = 1,
        Completed = 5,
        Canceled = 6,
        Error = 7
    }

    public struct BackgroundDownloadProgress
    {
        public ulong BytesReceived { get; set; }

        public ulong TotalBytesToReceive { get; set; }

        public BackgroundTransferStatus Status { get; set; }
    }

    public sealed class ResponseInformation
    {
        internal ResponseInformation(uint statusCode)
        {
            StatusCode = statusCode;
        }

        public uint StatusCode { get; }
    }

    public sealed class BackgroundDownloader
    {
        internal static readonly List<DownloadOperation> Running = new List<DownloadOperation>();

        public DownloadOperation CreateDownload(Uri uri, IStorageFile resultFile)
        {
            return new DownloadOperation(uri, resultFile);
        }

        public static IAsyncOperation<IReadOnlyList<DownloadOperation>> GetCurrentDownloadsAsync()
        {
            lock (Running)
            {
                IReadOnlyList<DownloadOperation> current = Running.ToList();
                return AsyncInfo.Run(token => Task.FromResult(current));
            }
        }
    }

    public sealed class DownloadOperation
    {
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private readonly List<IProgress<DownloadOperation>> listeners = new List<IProgress<DownloadOperation>>();
        private Task<DownloadOperation> download;
        private ResponseInformation response;

        internal DownloadOperation(Uri requestedUri, IStorageFile resultFile)
        {
            RequestedUri = requestedUri;
            ResultFile = resultFile;
        }

        public Uri RequestedUri { get; }

        public IStorageFile ResultFile { get; }

        public BackgroundTransferPriority Priority { get; set; }

        public BackgroundDownloadProgress Progress { get; private set; }

        public IAsyncOperationWithProgress<DownloadOperation, DownloadOperation> StartAsync()
        {
            lock (listeners)
            {
                if (download == null)
                {
                    lock (BackgroundDownloader.Running)
                    {
                        BackgroundDownloader.Running.Add(this);
                    }
                    Progress = new BackgroundDownloadProgress { Status = BackgroundTransferStatus.Running };
                    download = Task.Run(() => DownloadAsync(cancel.Token));
                    return Attach();
                }
            }
            return AsyncInfo.Run<DownloadOperation, DownloadOperation>((token, progress) => throw new InvalidOperationException("The download has already been started."));
        }

        public IAsyncOperationWithProgress<DownloadOperation, DownloadOperation> AttachAsync()
        {
            lock (listeners)
            {
                if (download != null)
                {
                    return Attach();
                }
            }
            return AsyncInfo.Run<DownloadOperation, DownloadOperation>((token, progress) => throw new InvalidOperationException("The download has not been started."));
        }

        public ResponseInformation GetResponseInformation()
        {
            return response;
        }

        private IAsyncOperationWithProgress<DownloadOperation, DownloadOperation> Attach()
        {
            return AsyncInfo.Run<DownloadOperation, DownloadOperation>((token, progress) =>
            {
                token.Register(cancel.Cancel);
                lock (listeners)
                {
                    listeners.Add(progress);
                }
                return download;
            });
        }

        private async Task<DownloadOperation> DownloadAsync(CancellationToken token)
        {
            ulong received = 0, total = 0;
            try
            {
                using var client = new global::System.Net.Http.HttpClient();
                using var message = await client.GetAsync(RequestedUri, HttpCompletionOption.ResponseHeadersRead, token);
                response = new ResponseInformation((uint)message.StatusCode);
                message.EnsureSuccessStatusCode();
                total = (ulong)(message.Content.Headers.ContentLength ?? 0);
                Report(received, total, BackgroundTransferStatus.Running);
                using (var source = await message.Content.ReadAsStreamAsync(token))
                using (var target = new FileStream(ResultFile.Path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete))
                {
                    var buffer = new byte[81920];
                    var last = Environment.TickCount64;
                    int read;
                    while ((read = await source.ReadAsync(buffer, token)) > 0)
                    {
                        await target.WriteAsync(buffer.AsMemory(0, read), token);
                        received += (ulong)read;
                        if (Environment.TickCount64 - last >= 100)
                        {
                            last = Environment.TickCount64;
                            Report(received, total, BackgroundTransferStatus.Running);
                        }
                    }
                }
                Report(received, total, BackgroundTransferStatus.Completed);
                return this;
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                Report(received, total, BackgroundTransferStatus.Canceled);
                throw;
            }
            catch (Exception)
            {
                Report(received, total, BackgroundTransferStatus.Error);
                throw;
            }
            finally
            {
                lock (BackgroundDownloader.Running)
                {
                    BackgroundDownloader.Running.Remove(this);
                }
            }
        }

        private void Report(ulong received, ulong total, BackgroundTransferStatus status)
        {
            Progress = new BackgroundDownloadProgress { BytesReceived = received, TotalBytesToReceive = total, Status = status };
            IProgress<DownloadOperation>[] current;
            lock (listeners)
            {
                current = listeners.ToArray();
            }
            foreach (var listener in current)
            {
                listener.Report(this);
            }
        }
    }
}

