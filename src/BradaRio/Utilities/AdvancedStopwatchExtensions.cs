/*
 * Writes one debug line with the stopwatch total and each mark, such as "Stopwatch (300 ms): / a:
 * 100 ms, b: 200 ms".
 */
using Splat;

namespace BradaRio.Utilities
{
    public static class AdvancedStopwatchExtensions
    {
        public static void LogStopwatchMarks(this IFullLogger logger, AdvancedStopwatch stopwatch)
        {
            if (logger == null) return;

            var debugInfo = $"Stopwatch ({stopwatch.ElapsedMilliseconds} ms): /";
            foreach (var (name, duration) in stopwatch.Durations)
            {
                debugInfo += $" {name}: {duration.TotalMilliseconds} ms,";
            }
            // Drops the last character: the trailing comma, or the slash when there are no marks.
            debugInfo = debugInfo[0..^1];

            logger.Debug(debugInfo);
        }
    }
}
