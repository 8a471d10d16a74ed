/*
 * Implements ICacheService as an in-memory map from key to JSON text. The map is loaded from disk
 * once in the constructor and written back whole after each Set and after each Remove that removes
 * something. Because values are kept as JSON strings, Get deserializes on every read into whatever
 * T the caller asks for. One lock guards both the map and the file write, and every returned Task
 * is already complete.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Amp.Caching
{
    // Keeps every value as JSON in one file of the given directory, rewritten on each change.
    public class FileCacheService : ICacheService
    {
        private readonly object _lock = new object();
        private readonly string _path;
        private readonly Dictionary<string, string> _values;

        public FileCacheService(string directory)
        {
            Directory.CreateDirectory(directory);
            _path = Path.Combine(directory, "amp-cache.json");
            _values = File.Exists(_path)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(_path)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }

        public Task<T> Get<T>(string key, T defaultValue = default)
        {
            lock (_lock)
            {
                // A missing key returns defaultValue without touching the file.
                return Task.FromResult(_values.TryGetValue(key, out var json) ? JsonConvert.DeserializeObject<T>(json) : defaultValue);
            }
        }

        public Task Set<T>(string key, T value)
        {
            lock (_lock)
            {
                _values[key] = JsonConvert.SerializeObject(value);
                Save();
            }
            return Task.CompletedTask;
        }

        public Task Remove(string key)
        {
            lock (_lock)
            {
                // Only a removal that changes the map rewrites the file.
                if (_values.Remove(key))
                {
                    Save();
                }
            }
            return Task.CompletedTask;
        }

        public Task<bool> Exists(string key)
        {
            lock (_lock)
            {
                return Task.FromResult(_values.ContainsKey(key));
            }
        }

        private void Save()
        {
            File.WriteAllText(_path, JsonConvert.SerializeObject(_values));
        }
    }
}
