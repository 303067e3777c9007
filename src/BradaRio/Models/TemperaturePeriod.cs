/*
 * Holds a time span whose start and end may each be missing.
 */
using System;

namespace BradaRio.Models
{
    public class TemperaturePeriod
    {
        public DateTime? EventStart { get; set; }

        public DateTime? EventEnd { get; set; }
    }
}
