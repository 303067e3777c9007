/*
 * Lets services reach the app's SQLite connection and adds two helpers to it. TryExecute runs SQL
 * and turns any SQLiteException into zero affected rows. InsertOrIgnore inserts with the OR IGNORE
 * clause, so a row clashing with a unique key is skipped.
 */
using System;

namespace BradaRio.Migration.SQLite.Production
{
    // The app's SQLite database (BradaRio.Database.Connection) as the services reach it.
    public static class Factory
    {
        public static class SQLite
        {
            /// <summary>
            /// Read on every access, so it returns whatever Database.Connection currently holds.
            /// </summary>
            public static global::SQLite.SQLiteConnection Connection => BradaRio.Database.Connection;
        }
    }

    public static class SQLiteConnectionExtensions
    {
        public static int TryExecute(this global::SQLite.SQLiteConnection connection, string sql)
        {
            try
            {
                return connection.Execute(sql);
            }
            catch (global::SQLite.SQLiteException)
            {
                return 0;
            }
        }

        public static int InsertOrIgnore(this global::SQLite.SQLiteConnection connection, object item)
        {
            return connection.Insert(item, "OR IGNORE");
        }
    }
}
