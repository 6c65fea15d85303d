/*
 * Stores objects as DataContract XML in files named after their key in the app's local folder, and
 * reads them back as a requested type. Two process-wide semaphores each allow one save or one read
 * at a time. A caller that waits more than 2000 ms gets a failure result instead of an exception.
 * Reads and saves use separate semaphores, so they don't block each other.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace PerfectTube.Helpers
{
    internal class SettingsUtils
    {
        /// <summary>
        /// WaitOne on these semaphores blocks the calling thread synchronously, even inside the
        /// async methods.
        /// </summary>
        private static readonly Semaphore SaveSemaphore = new Semaphore(1, 1);
        private static readonly Semaphore ReadSemaphore = new Semaphore(1, 1);

        /// <summary>
        /// Returns false on a semaphore timeout or an access-denied error. Any other exception is
        /// rethrown after the semaphore is released, and that includes a null value, because
        /// value.GetType() throws.
        /// </summary>
        internal static async Task<bool> SaveSetting(string key, object value)
        {
            if (!SaveSemaphore.WaitOne(2000))
                return false;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                DataContractSerializer serialiser = new DataContractSerializer(value.GetType());
                serialiser.WriteObject(memoryStream, value);
                await memoryStream.FlushAsync();
                // WriteObject leaves the position at the end of the stream, and CopyToAsync copies
                // from the current position, so without rewinding the file would be written empty.
                memoryStream.Seek(0,  SeekOrigin.Begin); // Very important -- if you miss this line, the code won't work


                // ReplaceExisting overwrites any earlier file for the same key.
                var file = await ApplicationData.Current.LocalFolder.CreateFileAsync(key, CreationCollisionOption.ReplaceExisting);

                using (var stream = await file.OpenStreamForWriteAsync())
                {
                    await memoryStream.CopyToAsync(stream);
                    await stream.FlushAsync();
                }

                memoryStream = null;
            }
            catch (UnauthorizedAccessException exception)
            {
                SaveSemaphore.Release();
                return false;
            }
            catch (Exception)
            {
                SaveSemaphore.Release();
                throw;
            }
            // Each exit path releases the semaphore exactly once, either here or in one of the
            // catch blocks.
            SaveSemaphore.Release();
            return true;
        }

        /// <summary>
        /// Deletes the file for a key. A missing file or any other error is ignored, and no
        /// semaphore is taken.
        /// </summary>
        internal static async Task RemoveKey(string key)
        {
            try
            {
                await (await ApplicationData.Current.LocalFolder.GetFileAsync(key)).DeleteAsync();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Success true with a null Result means no file existed for the key.
        /// </summary>
        internal sealed class ReadResults
        {
            public bool Success { get; set; }
            public object Result { get; set; }
        }

        /// <summary>
        /// Success is false on a semaphore timeout or a read or deserialization error. A missing
        /// file gives Success true with a null Result.
        /// </summary>
        internal static async Task<ReadResults> ReadSetting<T>(string key)
        {
            var returnSetting = new ReadResults();
            if (!ReadSemaphore.WaitOne(2000))
                return returnSetting;

            var serialiser = new DataContractSerializer(typeof(T));
            try
            {
                var file = await ApplicationData.Current.LocalFolder.GetFileAsync(key);
                var stream = await file.OpenReadAsync();

                try
                {
                    returnSetting.Result = (T)serialiser.ReadObject(stream.AsStreamForRead());
                    returnSetting.Success = true;
                }
                catch (Exception exception)
                {
                    returnSetting.Success = false;
                }
                stream.Dispose();
            }
            catch (FileNotFoundException exception)
            {
                returnSetting.Success = true;
                ReadSemaphore.Release();
                return returnSetting;
            }
            catch (Exception exception)
            {
                returnSetting.Success = false;
            }
            ReadSemaphore.Release();
            return returnSetting;
        }
    }
}
