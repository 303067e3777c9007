using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Numerics;
using SQLite;

namespace BradaRio.Services
{
    // The clocks the CPU benchmark measures with; both run from the first use.
    public static class Counters
    {
        /// <summary>
        /// MarkAttempt measures with this stopwatch and restarts it after each attempt.
        /// </summary>
        public static Stopwatch MainStopwatch { get; } = Stopwatch.StartNew();
        public static Stopwatch HighFrequencyStopwatch { get; } = Stopwatch.StartNew();
    }

    public static class BradaRioAttributes
    {
        /// <summary>
        /// Stored with every run row, so rows can be grouped by benchmark version.
        /// </summary>
        public const int CpuMarkVersion = 1;
    }

    // One benchmark run, kept in the table that log-out and company changes empty.
    [Table("iqdevCpuMark")]
    public class PerformanceAnalyticsModel
    {
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }
        public long Duration { get; set; }
        public long Fibonacci { get; set; }
        public int CpuMarkVersion { get; set; }
        /// <summary>
        /// Holds the attempt's minimum duration, not a start time.
        /// </summary>
        public TimeSpan Started { get; set; }
        /// <summary>
        /// CalculateMark writes 1. Rows with 0 are deleted when CpuMarkService starts.
        /// </summary>
        public long Finished { get; set; }
    }
}

namespace BradaRio.Extensions
{
    public static class BigIntegerExtensions
    {
        // The next `count` numbers of the Fibonacci sequence that starts with (start, start).
        public static IEnumerable<BigInteger> Fibonaccis(this BigInteger start, long count)
        {
            // Starting from 1 yields 1, 1, 2, 3, 5. A count of 0 or less yields nothing. Nothing
            // is computed until the sequence is enumerated.
            BigInteger a = start, b = start;
            for (long i = 0; i < count; i++)
            {
                yield return a;
                (a, b) = (b, a + b);
            }
        }
    }
}
