/*
 * Keeps one shared SQLite connection to a file in the cache data directory, and drops cache tables
 * when the schema version goes up. The static constructor opens it on first use, and
 * BaseSystem.Init calls Open again, which reopens only if the path has changed.
 */
using System;
using System.IO;
using BradaRio.Helpers;
using BradaRio.Models;
using SQLite;
using Splat;

namespace BradaRio
{
    public static class Database
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static Database()
        {
            _log = new DatabaseLogger();
            Open();
        }

        // Opens the database in the app's data folder (again when that folder has changed).
        public static void Open()
        {
            // The first call sees a null Connection and goes on; a later call with the same path
            // keeps the open connection.
            if (Connection?.DatabasePath == DatabasePath) return;
            Directory.CreateDirectory(Akavache.BlobCache.DataDirectory);
            Connection?.Close();
            Connection = new SQLiteConnection(DatabasePath);
            Connection.CreateTable<VersionModel>();
            // A missing version row counts as 0, so a new file drops every table and records
            // version 7.
            var version = Connection.Find<VersionModel>(nameof(CurrentTableVersion))?.Value ?? 0;
            if (version < CurrentTableVersion)
            {
                // The other tables are caches: tables of an older layout are dropped and made anew by their users.
                _log.Log().Info($"Database tables version {version} -> {CurrentTableVersion}");
                // Drops every table except one named version and SQLite's internal tables.
                foreach (var table in Connection.QueryScalars<string>("SELECT name FROM sqlite_master WHERE type = 'table' AND name <> 'version' AND name NOT LIKE 'sqlite_%'"))
                {
                    Connection.Execute($"DROP TABLE \"{table}\"");
                }
                Connection.InsertOrReplace(new VersionModel { Key = nameof(CurrentTableVersion), Value = CurrentTableVersion });
            }
        }

        /// <summary>
        /// Raising this drops every cache table on the next open.
        /// </summary>
        public const int CurrentTableVersion = 7;
        public static SQLiteConnection Connection;

        private static string DatabasePath => Path.Combine(Akavache.BlobCache.DataDirectory, "BradaRio.db3");

        private class DatabaseLogger : Splat.IEnableLogger
        {
        }

        private static DatabaseLogger _log;
    }
}
