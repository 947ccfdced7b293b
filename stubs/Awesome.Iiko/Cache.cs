// Stand-in for Awesome.Iiko's cache, which is not served here: entries kept as JSON files in a folder,
// and a first-in first-out queue kept in such a cache, so that its entries survive a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Serilog;

namespace Awesome.Iiko.Cache
{
    public interface ICache<T>
    {
        IEnumerable<string> Keys { get; }
        T Get(string key);
        void Set(string key, T value);
        void Remove(string key);
    }

    public interface ICachedQueue<T>
    {
        void Enqueue(T item);
        T Dequeue();
        T Peek();
    }

    public class CacheBuilder
    {
        private string folderPath;
        private string regionName;
        private ILogger logger;
        private TimeSpan cleanInterval = TimeSpan.MaxValue;

        public CacheBuilder SetFolderPath(string path) { folderPath = path; return this; }
        public CacheBuilder SetRegionName(string name) { regionName = name; return this; }
        public CacheBuilder SetLogger(ILogger log) { logger = log; return this; }
        public CacheBuilder SetCleanInterval(TimeSpan interval) { cleanInterval = interval; return this; }

        public ICache<T> GetCache<T>() => new FileCache<T>(Path.Combine(folderPath, regionName), cleanInterval, logger);
    }

    internal class FileCache<T> : ICache<T>
    {
        private readonly string folder;
        private readonly TimeSpan cleanInterval;
        private readonly ILogger logger;

        public FileCache(string folder, TimeSpan cleanInterval, ILogger logger)
        {
            this.folder = folder;
            this.cleanInterval = cleanInterval;
            this.logger = logger;
            Directory.CreateDirectory(folder);
        }

        public IEnumerable<string> Keys
        {
            get
            {
                var keys = new List<string>();
                foreach (var file in new DirectoryInfo(folder).GetFiles("*.json").OrderBy(f => f.Name))
                {
                    if (DateTime.Now - file.LastWriteTime > cleanInterval)
                    {
                        logger?.Information("Cache entry {Entry} is out of date and dropped", file.FullName);
                        file.Delete();
                        continue;
                    }
                    keys.Add(Path.GetFileNameWithoutExtension(file.Name));
                }
                return keys;
            }
        }

        public T Get(string key) => JsonConvert.DeserializeObject<T>(File.ReadAllText(FilePath(key)));

        public void Set(string key, T value) => File.WriteAllText(FilePath(key), JsonConvert.SerializeObject(value));

        public void Remove(string key) => File.Delete(FilePath(key));

        private string FilePath(string key) => Path.Combine(folder, key + ".json");
    }

    public class CachedQueue<T> : ICachedQueue<T> where T : class
    {
        private static long counter;
        private readonly ICache<T> cache;

        public CachedQueue(ICache<T> cache)
        {
            this.cache = cache;
        }

        public void Enqueue(T item)
        {
            lock (cache)
            {
                cache.Set($"{DateTime.UtcNow.Ticks:D19}_{Interlocked.Increment(ref counter):D10}", item);
            }
        }

        public T Dequeue()
        {
            lock (cache)
            {
                var key = cache.Keys.FirstOrDefault();
                if (key == null)
                    return null;
                var item = cache.Get(key);
                cache.Remove(key);
                return item;
            }
        }

        public T Peek()
        {
            lock (cache)
            {
                var key = cache.Keys.FirstOrDefault();
                return key == null ? null : cache.Get(key);
            }
        }
    }
}
