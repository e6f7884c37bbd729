// Stand-in for Akavache (BlobCache, IBlobCache and the JSON object extensions): a key/value blob
// cache kept in one JSON file under the user's Personal folder / ApplicationName, so values
// survive a restart. A missing or expired key fails with KeyNotFoundException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;

namespace Akavache
{
    public interface IBlobCache : IDisposable
    {
        IObservable<Unit> Insert(string key, byte[] data, DateTimeOffset? absoluteExpiration = null);
        IObservable<byte[]> Get(string key);
        IObservable<Unit> Invalidate(string key);
        IObservable<Unit> InvalidateAll();
    }

    public static class BlobCache
    {
        private static readonly object Lock = new object();
        private static string _applicationName;
        private static IBlobCache _localMachine;

        /// <summary>Names the cache's folder. It counts only until LocalMachine is first used; default: the entry assembly's name.</summary>
        public static string ApplicationName
        {
            get
            {
                lock (Lock)
                    return _applicationName ?? (Assembly.GetEntryAssembly()?.GetName().Name ?? "Akavache");
            }
            set
            {
                lock (Lock)
                    _applicationName = value;
            }
        }

        public static void EnsureInitialized()
        {
            _ = LocalMachine;
        }

        public static IBlobCache LocalMachine
        {
            get
            {
                lock (Lock)
                {
                    if (_localMachine == null)
                        _localMachine = new FileBlobCache(Path.Combine(PersonalFolder(), ApplicationName, "LocalMachine.blobs.json"));
                    return _localMachine;
                }
            }
            set
            {
                lock (Lock)
                    _localMachine = value;
            }
        }

        /// <summary>The Personal folder; where it does not exist (Linux without ~/Documents), ~/Documents is created.</summary>
        private static string PersonalFolder()
        {
            var personal = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (string.IsNullOrEmpty(personal))
            {
                personal = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents");
                Directory.CreateDirectory(personal);
            }
            return personal;
        }
    }

    /// <summary>Keeps every entry in memory and rewrites the whole file on each change.</summary>
    internal sealed class FileBlobCache : IBlobCache
    {
        private sealed class Entry
        {
            public byte[] Value { get; set; }
            public DateTimeOffset? ExpiresAt { get; set; }
        }

        private readonly object _lock = new object();
        private readonly string _path;
        private Dictionary<string, Entry> _entries;

        public FileBlobCache(string path)
        {
            _path = path;
        }

        private Dictionary<string, Entry> Entries
        {
            get
            {
                if (_entries == null)
                {
                    _entries = File.Exists(_path)
                        ? JsonConvert.DeserializeObject<Dictionary<string, Entry>>(File.ReadAllText(_path)) ?? new Dictionary<string, Entry>()
                        : new Dictionary<string, Entry>();
                }
                return _entries;
            }
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            var temp = _path + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(_entries));
            File.Move(temp, _path, true);
        }

        private static IObservable<T> Run<T>(Func<T> action)
        {
            try
            {
                return Observable.Return(action());
            }
            catch (Exception e)
            {
                return Observable.Throw<T>(e);
            }
        }

        public IObservable<Unit> Insert(string key, byte[] data, DateTimeOffset? absoluteExpiration = null) => Run(() =>
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (_lock)
            {
                Entries[key] = new Entry { Value = data, ExpiresAt = absoluteExpiration };
                Save();
            }
            return Unit.Default;
        });

        public IObservable<byte[]> Get(string key) => Run(() =>
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (_lock)
            {
                if (!Entries.TryGetValue(key, out var entry))
                    throw new KeyNotFoundException($"The given key '{key}' was not present in the cache.");
                if (entry.ExpiresAt.HasValue && entry.ExpiresAt.Value <= DateTimeOffset.Now)
                {
                    Entries.Remove(key);
                    Save();
                    throw new KeyNotFoundException($"The given key '{key}' has expired.");
                }
                return entry.Value;
            }
        });

        public IObservable<Unit> Invalidate(string key) => Run(() =>
        {
            lock (_lock)
            {
                if (Entries.Remove(key))
                    Save();
            }
            return Unit.Default;
        });

        public IObservable<Unit> InvalidateAll() => Run(() =>
        {
            lock (_lock)
            {
                Entries.Clear();
                Save();
            }
            return Unit.Default;
        });

        /// <summary>
        /// Disposing does nothing in this stub, unlike Akavache, whose caches flush and close their
        /// store on dispose; here each change has already rewritten the whole file.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>Objects stored as JSON text.</summary>
    public static class JsonSerializationMixin
    {
        public static IObservable<Unit> InsertObject<T>(this IBlobCache blobCache, string key, T value, DateTimeOffset? absoluteExpiration = null)
        {
            var json = JsonConvert.SerializeObject(value);
            return blobCache.Insert(key, Encoding.UTF8.GetBytes(json), absoluteExpiration);
        }

        public static IObservable<T> GetObject<T>(this IBlobCache blobCache, string key)
            => blobCache.Get(key).Select(bytes => JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(bytes)));
    }
}
