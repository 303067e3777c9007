using System;
using System.Linq;
using System.Threading.Tasks;

using Foundation;
using UIKit;
using BradaRio.Core.Interfaces;

namespace BradaRio.Infrastructure.iOS
{
    public sealed class NSUserDefaultsKeyValueStoreService : IKeyValueStoreService
    {
        NSUserDefaults _plist;

        //DI Container injects the specific implementation from the app. 
        public NSUserDefaultsKeyValueStoreService()
        {
            _plist = NSUserDefaults.StandardUserDefaults;
        }

        ///<summary>
        ///method adds value to preferences with specified key
        ///<param name="key">Key for value you want to save</summary>
        ///<param name="value">Variable you want store</summary>
        public void Insert<T>(string key, T value)
        {
            // Values are stored as JSON strings. Only GetValueAsync with a matching T reads them
            // back.
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(value);
            _plist.SetString(json, key);
            // Writes the change to storage immediately.
            _plist.Synchronize();
        }

        ///<summary>
        ///method removes value from preferences with specified key
        ///<param name="key">Key for value you want to removed</summary>
        public void Clear(string key)
        {
            _plist.RemoveObject(key);
        }

        /// <summary>
        /// Runs synchronously and returns a completed task.
        /// </summary>
        public Task<T> GetValueAsync<T>(string key, Func<T> func)
        {
            var json = _plist.StringForKey(key);
            // A missing key calls func for the default. A stored JSON null deserializes to
            // default(T) without calling func.
            return Task.FromResult(json == null ? func() : Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json));
        }

        public Task InsertObjectAsync<T>(string key, T value)
        {
            Insert(key, value);
            return Task.CompletedTask;
        }

        public Task InvalidateObjectAsync(string key)
        {
            Clear(key);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The key is the type's short name, so same-named types from different namespaces share
        /// one entry.
        /// </summary>
        public Task SaveAsync<T>(T value) => InsertObjectAsync(typeof(T).Name, value);

        public Task RemoveAsync<T>() => InvalidateObjectAsync(typeof(T).Name);
    }
}
