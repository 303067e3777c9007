/*
 * Reads the persistent settings object from Akavache caches under one shared key, falling back to
 * a new default instance when the key is missing. It also maps a group state to an observable
 * group.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Akavache;
using BradaRio.Enums;
using BradaRio.Models;

namespace BradaRio.Views
{
    public static class AkavacheService
    {
        /// <summary>
        /// Only KeyNotFoundException is replaced by a new T. Any other cache error still faults the
        /// task.
        /// </summary>
        public static Task<T> GetFromUserAccount<T>() where T : new() =>
            BlobCache.UserAccount.GetObject<T>(BradaRioGlobals.PersistentApplicationSettingsKey)
                     .Catch<T, KeyNotFoundException>(_ => Observable.Return(new T())).ToTask();

        // The stored settings, or new ones when none are stored yet.
        public static T GetLatestObject<T>(this IBlobCache cache) where T : new() =>
            cache.GetObject<T>(BradaRioGlobals.PersistentApplicationSettingsKey)
                 .Catch<T, KeyNotFoundException>(_ => Observable.Return(new T())).Wait();

        /// <summary>
        /// Ready gives an empty GroupModel and any other state a single null, each emitted once
        /// before completion.
        /// </summary>
        public static IObservable<GroupModel> ToEmptyGroupModelObservable(this GroupState state) =>
            Observable.Return(state == GroupState.Ready ? new GroupModel() : null);
    }
}
