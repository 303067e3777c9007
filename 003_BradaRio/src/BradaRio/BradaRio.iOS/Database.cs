using BradaRio.Helpers;
using SQLite;

namespace BradaRio
{
    public static class Database
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static Database()
        {
        }

        public const int CurrentTableVersion = 7;
        public static SQLiteConnection Connection;

        private static string DatabasePath
        {
            get;
        }

        private class DatabaseLogger : Splat.IEnableLogger
        {
        }

        private static DatabaseLogger _log;
    }
}
