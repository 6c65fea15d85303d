// Stand-in for Windows.Storage.Streams (WinRT) and the System.IO stream/storage interop extensions: WinRT streams over System.IO.Stream.
using System;
using System.IO;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;

namespace Windows.Storage.Streams
{
    public interface IInputStream : IDisposable
    {
    }

    public interface IRandomAccessStream : IInputStream
    {
    }

    public interface IRandomAccessStreamWithContentType : IRandomAccessStream
    {
    }

    internal sealed class StreamAdapter : IRandomAccessStreamWithContentType
    {
        public StreamAdapter(Stream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; }

        public void Dispose()
        {
            Stream.Dispose();
        }
    }
}

namespace System.IO
{
    public static class WindowsRuntimeStreamExtensions
    {
        public static Stream AsStreamForRead(this IInputStream windowsRuntimeStream)
        {
            return ((StreamAdapter)windowsRuntimeStream).Stream;
        }
    }

    public static class WindowsRuntimeStorageExtensions
    {
        public static Task<Stream> OpenStreamForReadAsync(this IStorageFile windowsRuntimeFile)
        {
            return Open(windowsRuntimeFile, FileAccessMode.Read);
        }

        public static Task<Stream> OpenStreamForWriteAsync(this IStorageFile windowsRuntimeFile)
        {
            return Open(windowsRuntimeFile, FileAccessMode.ReadWrite);
        }

        private static Task<Stream> Open(IStorageFile file, FileAccessMode mode)
        {
            try
            {
                return Task.FromResult<Stream>(((StorageFile)file).Open(mode));
            }
            catch (Exception e)
            {
                return Task.FromException<Stream>(e);
            }
        }
    }
}
