/*
 * Async key-value store contract, which AppContainer binds to one shared FileCacheService.
 */
using System.Threading.Tasks;

namespace Amp.Caching
{
    public interface ICacheService
    {
        Task<T> Get<T>(string key, T defaultValue = default);

        Task Set<T>(string key, T value);

        Task Remove(string key);

        Task<bool> Exists(string key);
    }
}
