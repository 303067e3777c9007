using SQLite;

namespace BradaRio.Models
{
    // The security data last loaded from the server (SecurityPageModel as JSON), kept in the table that log-out and company changes empty.
    [Table("iqSecurity")]
    public class SecurityCacheModel
    {
        /// <summary>
        /// The factory always writes Id 0, so the table holds a single row that each load replaces.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }
        public string Json { get; set; }
    }
}
