using BradaRio.Migration.SQLite.Production;
using Splat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using BradaRio.Resources.Languages;
using ReactiveUI;
using BradaRio.Core.Interfaces;
using BradaRio.Extensions;

namespace BradaRio.Services
{
    /// <summary>
    /// Times two Fibonacci runs to score the CPU and adds the score to a history at most once a
    /// day.
    /// </summary>
    public class CpuMarkService : IEnableLogger
    {
        private long _cpuMark;
        public long CpuMark
        {
            get => _cpuMark;
            private set
            {
                _cpuMark = value;
            }
        }

        private List<long> _cpuMarkHistory;
        private DateTimeOffset? _lastCheck;

        private readonly IKeyValueStoreService _keyValueStore;

        /// <summary>
        /// Completes with true once the startup load ends, whether it succeeded or not.
        /// </summary>
        private readonly TaskCompletionSource<bool> _isLoadedTcs = new TaskCompletionSource<bool>();
        public Task<bool> IsLoadedTask => _isLoadedTcs.Task;

        /// <summary>
        /// The keys are built from member names, so renaming CpuMarkService, _keyValueStore or
        /// _lastCheck orphans the stored values.
        /// </summary>
        private const string CpuMarkHistoryKey = nameof(CpuMarkService) + "_" + nameof(_keyValueStore);
        private const string CpuMarkLastCheckKey = nameof(CpuMarkService) + "_" + nameof(_lastCheck);

        public CpuMarkService(IKeyValueStoreService keyValueStore, IBackgroundSyncService backgroundSyncService)
        {
            _keyValueStore = keyValueStore;
            // Subscribed before the load starts. The handler waits on IsLoadedTask, so an early
            // trigger does not see a half-loaded history.
            backgroundSyncService.OnTriggered += BackgroundSyncService_OnTriggered;

            // Fetch the history of CpuMarks from the local storage
            Task.Run(async () =>
            {
                try
                {
                    // A missing history reads as an empty list and a missing check time as null.
                    // Both tasks are awaited only after the table work below.
                    var cpuMarkHistoryTask = _keyValueStore?.GetValueAsync(key: CpuMarkHistoryKey, func: () => { return new List<long>(); });
                    var lastCheckTask = _keyValueStore?.GetValueAsync(key: CpuMarkLastCheckKey, func: () => { return default(DateTimeOffset?); });

                    var dbConn = Factory.SQLite.Connection;
                    dbConn.CreateTable<PerformanceAnalyticsModel>();

                    // Drops run rows not marked Finished. CalculateMark writes every row with
                    // Finished = 1, so its rows survive.
                    dbConn.Execute(@"
DELETE
FROM iqdevCpuMark
WHERE Finished = 0;");

                    _cpuMarkHistory = await cpuMarkHistoryTask.ConfigureAwait(false);
                    _lastCheck = await lastCheckTask.ConfigureAwait(false);
                    // Runs before IsLoadedTask completes, so the sync handler never calculates on
                    // unloaded data.
                    CalculateMark();
                }
                catch (Exception ex)
                {
                    this.Log().ErrorException(ex.Message, ex);
                }
                finally
                {
                    // Set in finally so that waiters never block after a failed load.
                    _isLoadedTcs.TrySetResultSafely(true);
                }
            });
        }

        private void BackgroundSyncService_OnTriggered(object sender, WaitUntilTasksEventArgs e)
        {
            e.WaitUntil(() => Task.Run(async () =>
            {
                // Waits for the startup load to end.
                if (await IsLoadedTask.ConfigureAwait(false) != true) return;

                // Always recalculate; for whatever reason
                CalculateMark();

                try
                {
                    // Only store if it's been 24h or more since the last time we checked
                    var timeSinceLastCheck = DateTimeOffset.Now - (_lastCheck ?? DateTimeOffset.Now - TimeSpan.FromDays(2));
                    if (timeSinceLastCheck.TotalDays < 1.0) return;
                    _lastCheck = DateTimeOffset.Now;

                    // Keep the new mark in the history
                    _cpuMarkHistory.Add(CpuMark);

                    // Invalidate all the cache values so that will be rebuilt next time
                    var _ = _keyValueStore?.InvalidateObjectAsync(key: CpuMarkHistoryKey);
                    var __ = _keyValueStore?.InvalidateObjectAsync(key: CpuMarkLastCheckKey);

                    // Store the new values in the local caches
                    _ = _keyValueStore.InsertObjectAsync(key: CpuMarkHistoryKey, value: _cpuMarkHistory);
                    // Neither the invalidate nor the insert calls are awaited. The handler returns
                    // before they finish.
                    _ = _keyValueStore.InsertObjectAsync(key: CpuMarkLastCheckKey, value: _lastCheck);
                }
                catch (Exception ex)
                {
                    this.Log().ErrorException(ex.Message, ex);
                }
            }));
        }

        /// <summary>
        /// Seeds an empty history, then sets CpuMark from two timed attempts. Each attempt also
        /// writes a row to iqdevCpuMark.
        /// </summary>
        private void CalculateMark()
        {
            // How many CPU marks the history holds
            var cpuMarkHistoryCount = (_cpuMarkHistory?.Count > 0) ? _cpuMarkHistory.Count : 10;

            // On the first ever mark we need to make a decision on the value we will put as the first data point
            if (_cpuMarkHistory?.Count < 1)
            {
                const int expectedMedian = 55_000_000;
                for (int i = 0; i < cpuMarkHistoryCount; ++i)
                {
                    _cpuMarkHistory.Add(expectedMedian);
                }
            }

            // Now calculate the cpu mark score we just made
            {
                // Truncated mean of the two attempts: marks of 5,000 and 2,500 give 3,750.
                CpuMark = (long)new[] { MarkAttempt(amount: 1_000_000L, minimumDurationMs: 250), MarkAttempt(amount: 2_500_000L, minimumDurationMs: 500) }.Average();
            }

            // Returns 50,000,000,000 divided by the elapsed MainStopwatch ticks, so a faster run
            // scores higher.
            static long MarkAttempt(long amount, long minimumDurationMs)
            {
                var startPf = Counters.MainStopwatch.ElapsedTicks;
                var minimumDuration = TimeSpan.FromMilliseconds(minimumDurationMs);
                var sec = minimumDuration.TotalSeconds;

                // The score is the amount of records per second the attempt's minimum duration asks for
                double score;
                var fibIndex = 0L;
                // For 1,000,000 over 250 ms this gives 1,000,000 / 0.25 = 4,000,000. A score of 1
                // or less leaves fibIndex at 0, and then no numbers are generated.
                if ((score = (amount / sec)) > 1.0)
                {
                    fibIndex += (long)score;
                }

                var ms = minimumDuration.TotalMilliseconds;

                // Scaled by the duration: 4,000,000 × 250 = 1,000,000,000.
                fibIndex *= (long)ms;

                // We don't want the value to vary too much, so we're normalizing it
                const long expectedDurationMs = 400;
                // The divisor is 400 − (400 − 250) / 4 = 362.5, truncated to 362, which gives
                // 2,762,430. For 2,500,000 over 500 ms the divisor is 425, which gives 5,882,352.
                fibIndex /= (int)(expectedDurationMs - (expectedDurationMs - minimumDurationMs) / 4.0);

                // Run through the fibonacci numbers the mark is measured on
                foreach (var item in BigInteger.One.Fibonaccis(fibIndex / 33))
                {
                }

                var finPf = Counters.MainStopwatch.ElapsedTicks;
                // Whole milliseconds: 5,000,000 ticks at a frequency of 10,000,000 per second give
                // 500.
                var elapPfMs = (finPf - startPf) * 1000 / System.Diagnostics.Stopwatch.Frequency;

                // Build the statistics
                var statistics = new PerformanceAnalyticsModel
                {
                    Duration = elapPfMs,
                    Fibonacci = fibIndex,
                    CpuMarkVersion = BradaRioAttributes.CpuMarkVersion,
                    Started = minimumDuration,
                    Finished = 1L
                };

                try
                {
                    Factory.SQLite.Connection.CreateTable<PerformanceAnalyticsModel>();
                    Factory.SQLite.Connection.InsertOrIgnore(statistics);
                }
                catch (Exception ex)
                {
                    // A failed write is only logged, and the mark is still returned.
                    LogHost.Default.Warn(ex, Text.ErrorDuringPerfAnlyUpdatInfo);
                }
                finally
                {
                    // Both tick readings were taken before this restart, so this attempt's time is
                    // unaffected. The next attempt counts from zero.
                    Counters.HighFrequencyStopwatch.Restart();
                    Counters.MainStopwatch.Restart();
                }

                // 10,000,000 elapsed ticks give 5,000, and twice as many give 2,500.
                return 50_000_000_000 / (finPf - startPf);
            }
        }
    }
}
