/*
 * Holds process-wide sync flags, an offline database handle and the current connectivity, and
 * hands out the shared database connection after making sure the tables the sync writes exist.
 */
using System.Threading.Tasks;
using BradaRio.Models;
using Plugin.Connectivity;
using SQLite;

namespace BradaRio.Services
{
    public static class AppState
    {
        public static bool IsNetworkSyncRunning { get; set; }
        public static SQLiteConnection OfflineDatabase { get; set; }
        public static NetworkAccess CurrentNetworkAccessProfile => CrossConnectivity.Current.IsConnected ? NetworkAccess.Internet : NetworkAccess.None;

        public static Task<SQLiteConnection> GetDatabase()
        {
            var db = BradaRio.Database.Connection;
            // CreateTable runs again on each call and keeps the rows of a table that already
            // exists.
            db.CreateTable<SyncRecord>();
            db.CreateTable<AlertModel>();
            db.CreateTable<DeviceModel>();
            db.CreateTable<Setting>();
            db.CreateTable<PhysicalGroupModel>();
            return Task.FromResult(db);
        }
    }
}
