/*
 * Holds one settable SQLite connection for its callers and nothing else.
 */
using SQLite;

namespace BradaRio.Services
{
    public class RefreshDemoAlert
    {
        public SQLiteConnection Database { get; set; }
    }
}
