/*
 * Helpers for the sync: null-safe checks on animals and sequences, plus bulk SQLite inserts and
 * query reads moved onto the thread pool with Task.Run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BradaRio.Models;
using SQLite;

namespace BradaRio.Services
{
    public static class SyncExtensions
    {
        /// <summary>
        /// An animal counts as valid only with an id above zero. Null fails.
        /// </summary>
        public static bool Validate(this AnimalModel animal) => animal != null && animal.IdAnimal > 0;

        public static bool Are<T>(this IEnumerable<T> items) => items != null && items.Any();

        /// <summary>
        /// Because of OR REPLACE, a row whose primary key is already stored overwrites it, so a
        /// repeated download updates records instead of adding duplicates.
        /// </summary>
        public static Task InsertOrReplaceAllAsync(this SQLiteConnection db, IEnumerable<AnimalModel> animals) =>
            Task.Run(() => db.InsertAll(animals.Select(SyncRecord.Of), "OR REPLACE"));

        /// <summary>
        /// Writes through the app's shared connection rather than one that is passed in.
        /// </summary>
        public static Task InsertOrReplaceAll<T>(this IEnumerable<T> rows) => Task.Run(() => BradaRio.Database.Connection.InsertAll(rows, "OR REPLACE"));

        public static Task<List<T>> ToListAsync<T>(this TableQuery<T> query) => Task.Run(query.ToList);
    }
}
