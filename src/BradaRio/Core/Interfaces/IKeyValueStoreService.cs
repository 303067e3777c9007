/*
 * Declares a key-value store with synchronous insert and clear, asynchronous reads and writes of
 * objects by key, and per-type save and remove.
 */
using System;
using System.Threading.Tasks;

namespace BradaRio.Core.Interfaces
{
    public interface IKeyValueStoreService
    {
        void Insert<T>(string key, T value);

        void Clear(string key);

        Task<T> GetValueAsync<T>(string key, Func<T> func);

        Task InsertObjectAsync<T>(string key, T value);

        Task InvalidateObjectAsync(string key);

        // One value per type, stored under the type's name.
        Task SaveAsync<T>(T value);

        Task RemoveAsync<T>();
    }
}
