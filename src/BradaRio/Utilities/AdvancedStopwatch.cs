/*
 * Measures split times with one Stopwatch that runs across all marks. Each Mark stores the time
 * since the previous mark by subtracting every earlier split from the total elapsed time. Start
 * restarts the total time, and Reset also empties the list of splits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace BradaRio.Utilities
{
    public class AdvancedStopwatch{
        
        public List<(string Name, TimeSpan Duration)> Durations { get; private set; } = new List<(string Name, TimeSpan Duration)>();
        
        public long ElapsedMilliseconds => _stopwatch.ElapsedMilliseconds;
        
        private Stopwatch _stopwatch = new Stopwatch();

        public void Start()
        {
            _stopwatch.Restart();
        }
        
        public void Stop()
        {
            _stopwatch.Stop();
        }
        
        public void Reset()
        {
            _stopwatch.Reset();
            Durations = new List<(string Name, TimeSpan Duration)>();
        }

        /// <summary>
        /// Example: marks taken at 100 ms and 250 ms total store 100 ms and 150 ms. The watch is
        /// paused while the split is computed and left running afterwards, even if it had been
        /// stopped.
        /// </summary>
        public void Mark(string name)
        {
            _stopwatch.Stop();
            
            var duration = _stopwatch.Elapsed;
            
            foreach (var mark in Durations)
            {
                duration -= mark.Duration;
            }
            
            Durations.Add((name, duration));
            
            _stopwatch.Start();
        }
    }
}
