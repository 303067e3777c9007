/*
 * Plain data about a finished sync: progress percentage, a no-change flag and a duration.
 */
namespace BradaRio.Services
{
    public class WebSyncComplete
    {
        public int PercentComplete { get; set; }
        public bool ShowNoChange { get; set; }
        public long Duration { get; set; }
    }
}
