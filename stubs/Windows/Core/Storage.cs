// Stand-in for Windows.Storage (WinRT): application data, settings, files and folders over System.IO under a host-chosen data root.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text.Json;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage.FileProperties;
using Windows.Storage.Search;
using Windows.Storage.Streams;

namespace Windows.Storage
{
    public enum CreationCollisionOption
    {
        GenerateUniqueName = 0,
        ReplaceExisting = 1,
        OpenIfExists = 3
    }

    public enum FileAccessMode
    {
        Read,
        ReadWrite
    }

    public sealed class ApplicationData
    {
        private static readonly object Gate = new object();
        private static string dataRoot = Path.Combine(Path.GetTempPath(), "PerfectTube");
        private static ApplicationData current;

        private ApplicationData(string root)
        {
            LocalFolder = StorageFolder.Ensure(Path.Combine(root, "LocalState"));
            LocalSettings = new ApplicationDataContainer(Path.Combine(root, "settings.json"));
        }

        public static string DataRoot
        {
            get
            {
                lock (Gate)
                {
                    return dataRoot;
                }
            }
            set
            {
                lock (Gate)
                {
                    dataRoot = Path.GetFullPath(value);
                    current = null;
                }
            }
        }

        public static ApplicationData Current
        {
            get
            {
                lock (Gate)
                {
                    return current ??= new ApplicationData(dataRoot);
                }
            }
        }

        public StorageFolder LocalFolder { get; }

        public ApplicationDataContainer LocalSettings { get; }
    }

    public sealed class ApplicationDataContainer
    {
        internal ApplicationDataContainer(string file)
        {
            Values = new ApplicationDataContainerSettings(file);
        }

        public IPropertySet Values { get; }
    }

    public sealed class ApplicationDataContainerSettings : IPropertySet
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly string file;

        internal ApplicationDataContainerSettings(string file)
        {
            this.file = file;
            if (!File.Exists(file))
            {
                return;
            }
            using var document = JsonDocument.Parse(File.ReadAllText(file));
            foreach (var entry in document.RootElement.EnumerateObject())
            {
                var code = Enum.Parse<TypeCode>(entry.Value[0].GetString());
                values[entry.Name] = Convert.ChangeType(entry.Value[1].GetString(), code, CultureInfo.InvariantCulture);
            }
        }

        public object this[string key]
        {
            get
            {
                lock (values)
                {
                    return values.TryGetValue(key, out var value) ? value : null;
                }
            }
            set
            {
                lock (values)
                {
                    if (value == null)
                    {
                        values.Remove(key);
                    }
                    else
                    {
                        var code = Type.GetTypeCode(value.GetType());
                        if (code == TypeCode.Object || code == TypeCode.DBNull)
                        {
                            throw new ArgumentException("Data of this type is not supported: " + value.GetType(), nameof(value));
                        }
                        values[key] = value;
                    }
                    Save();
                }
            }
        }

        public ICollection<string> Keys
        {
            get
            {
                lock (values)
                {
                    return values.Keys.ToList();
                }
            }
        }

        ICollection<object> IDictionary<string, object>.Values
        {
            get
            {
                lock (values)
                {
                    return values.Values.ToList();
                }
            }
        }

        public int Count
        {
            get
            {
                lock (values)
                {
                    return values.Count;
                }
            }
        }

        public bool IsReadOnly => false;

        public void Add(string key, object value)
        {
            lock (values)
            {
                if (values.ContainsKey(key))
                {
                    throw new ArgumentException("An item with the same key has already been added: " + key);
                }
                this[key] = value;
            }
        }

        public bool ContainsKey(string key)
        {
            lock (values)
            {
                return values.ContainsKey(key);
            }
        }

        public bool Remove(string key)
        {
            lock (values)
            {
                if (!values.Remove(key))
                {
                    return false;
                }
                Save();
                return true;
            }
        }

        public bool TryGetValue(string key, out object value)
        {
            lock (values)
            {
                return values.TryGetValue(key, out value);
            }
        }

        public void Clear()
        {
            lock (values)
            {
                values.Clear();
                Save();
            }
        }

        public void Add(KeyValuePair<string, object> item)
        {
            Add(item.Key, item.Value);
        }

        public bool Contains(KeyValuePair<string, object> item)
        {
            return TryGetValue(item.Key, out var value) && Equals(value, item.Value);
        }

        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            lock (values)
            {
                ((ICollection<KeyValuePair<string, object>>)values).CopyTo(array, arrayIndex);
            }
        }

        public bool Remove(KeyValuePair<string, object> item)
        {
            return Contains(item) && Remove(item.Key);
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            lock (values)
            {
                return values.ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void Save()
        {
            var data = values.ToDictionary(p => p.Key, p => new[] { Type.GetTypeCode(p.Value.GetType()).ToString(), Convert.ToString(p.Value, CultureInfo.InvariantCulture) });
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            var temp = file + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(data));
            File.Move(temp, file, true);
        }
    }

    public interface IStorageItem
    {
        string Name { get; }

        string Path { get; }
    }

    public interface IStorageFile : IStorageItem
    {
    }

    public sealed class StorageFile : IStorageFile
    {
        private static readonly Dictionary<string, string> ContentTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            [".mp4"] = "video/mp4", [".mpeg4"] = "video/mp4", [".m4a"] = "audio/mp4", [".mp3"] = "audio/mpeg",
            [".wmv"] = "video/x-ms-wmv", [".3gp"] = "video/3gpp", [".mov"] = "video/quicktime", [".avi"] = "video/avi",
            [".jpg"] = "image/jpeg", [".jpeg"] = "image/jpeg", [".png"] = "image/png", [".gif"] = "image/gif",
            [".txt"] = "text/plain", [".srt"] = "text/plain", [".json"] = "application/json", [".xml"] = "text/xml"
        };

        internal StorageFile(string path)
        {
            Path = global::System.IO.Path.GetFullPath(path);
        }

        public string Path { get; }

        public string Name => global::System.IO.Path.GetFileName(Path);

        public string DisplayName => global::System.IO.Path.GetFileNameWithoutExtension(Path);

        public string FileType => global::System.IO.Path.GetExtension(Path);

        public string ContentType => ContentTypes.TryGetValue(FileType, out var type) ? type : "application/octet-stream";

        public static IAsyncOperation<StorageFile> GetFileFromPathAsync(string path)
        {
            return StorageFolder.Op(() => StorageFolder.Existing(path));
        }

        public IAsyncAction DeleteAsync()
        {
            return AsyncInfo.Run(token =>
            {
                StorageFolder.Existing(Path);
                File.Delete(Path);
                return Task.CompletedTask;
            });
        }

        public IAsyncOperation<BasicProperties> GetBasicPropertiesAsync()
        {
            return StorageFolder.Op(() => new BasicProperties((ulong)new FileInfo(StorageFolder.Existing(Path).Path).Length));
        }

        public IAsyncOperation<IRandomAccessStream> OpenAsync(FileAccessMode accessMode)
        {
            return StorageFolder.Op<IRandomAccessStream>(() => new StreamAdapter(Open(accessMode)));
        }

        public IAsyncOperation<IRandomAccessStreamWithContentType> OpenReadAsync()
        {
            return StorageFolder.Op<IRandomAccessStreamWithContentType>(() => new StreamAdapter(Open(FileAccessMode.Read)));
        }

        internal FileStream Open(FileAccessMode accessMode)
        {
            if (accessMode == FileAccessMode.Read)
            {
                return new FileStream(StorageFolder.Existing(Path).Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            }
            return new FileStream(Path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete);
        }
    }

    public sealed class StorageFolder
    {
        internal StorageFolder(string path)
        {
            Path = global::System.IO.Path.GetFullPath(path);
        }

        public string Path { get; }

        public IAsyncOperation<StorageFile> CreateFileAsync(string desiredName, CreationCollisionOption options)
        {
            return Op(() =>
            {
                var path = Resolve(desiredName, options, File.Exists);
                if (options == CreationCollisionOption.OpenIfExists && File.Exists(path))
                {
                    return new StorageFile(path);
                }
                File.Create(path).Dispose();
                return new StorageFile(path);
            });
        }

        public IAsyncOperation<StorageFolder> CreateFolderAsync(string desiredName, CreationCollisionOption options)
        {
            return Op(() =>
            {
                var path = Resolve(desiredName, options, Directory.Exists);
                if (options == CreationCollisionOption.ReplaceExisting && Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
                return Ensure(path);
            });
        }

        public IAsyncOperation<StorageFile> GetFileAsync(string name)
        {
            return Op(() => Existing(global::System.IO.Path.Combine(Path, name)));
        }

        public IAsyncOperation<StorageFolder> GetFolderAsync(string name)
        {
            return Op(() =>
            {
                var path = global::System.IO.Path.Combine(Path, name);
                if (!Directory.Exists(path))
                {
                    throw new FileNotFoundException("The system cannot find the folder specified.", path);
                }
                return new StorageFolder(path);
            });
        }

        public IAsyncOperation<IReadOnlyList<StorageFile>> GetFilesAsync()
        {
            return GetFilesAsync(CommonFileQuery.DefaultQuery);
        }

        public IAsyncOperation<IReadOnlyList<StorageFile>> GetFilesAsync(CommonFileQuery query)
        {
            return Op<IReadOnlyList<StorageFile>>(() =>
            {
                if (query == CommonFileQuery.DefaultQuery)
                {
                    return Directory.GetFiles(Path).OrderBy(p => global::System.IO.Path.GetFileName(p), StringComparer.Ordinal).Select(p => new StorageFile(p)).ToList();
                }
                return Directory.GetFiles(Path, "*", SearchOption.AllDirectories).OrderByDescending(File.GetLastWriteTimeUtc).Select(p => new StorageFile(p)).ToList();
            });
        }

        internal static IAsyncOperation<T> Op<T>(Func<T> work)
        {
            return AsyncInfo.Run(token => Task.FromResult(work()));
        }

        internal static StorageFolder Ensure(string path)
        {
            Directory.CreateDirectory(path);
            return new StorageFolder(path);
        }

        internal static StorageFile Existing(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("The system cannot find the file specified.", path);
            }
            return new StorageFile(path);
        }

        private string Resolve(string name, CreationCollisionOption options, Func<string, bool> exists)
        {
            var path = global::System.IO.Path.Combine(Path, name);
            if (!exists(path))
            {
                return path;
            }
            if (options != CreationCollisionOption.GenerateUniqueName)
            {
                return path;
            }
            var stem = global::System.IO.Path.GetFileNameWithoutExtension(name);
            var extension = global::System.IO.Path.GetExtension(name);
            for (var i = 2; ; i++)
            {
                var candidate = global::System.IO.Path.Combine(Path, stem + " (" + i + ")" + extension);
                if (!exists(candidate))
                {
                    return candidate;
                }
            }
        }
    }

    public static class KnownFolders
    {
        public static StorageFolder VideosLibrary => StorageFolder.Ensure(Path.Combine(ApplicationData.DataRoot, "Videos"));

        public static StorageFolder CameraRoll => StorageFolder.Ensure(Path.Combine(ApplicationData.DataRoot, "Pictures", "Camera Roll"));
    }

    public static class FileIO
    {
        public static IAsyncOperation<string> ReadTextAsync(IStorageFile file)
        {
            return StorageFolder.Op(() => File.ReadAllText(StorageFolder.Existing(file.Path).Path));
        }
    }
}

namespace Windows.Storage.Search
{
    public enum CommonFileQuery
    {
        DefaultQuery = 0,
        OrderByDate = 5
    }
}

namespace Windows.Storage.FileProperties
{
    public sealed class BasicProperties
    {
        internal BasicProperties(ulong size)
        {
            Size = size;
        }

        public ulong Size { get; }
    }
}

