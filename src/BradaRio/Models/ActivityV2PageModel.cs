/*
 * Holds time/value series from JSON responses, plus helpers that aggregate a series into hourly
 * slots. DateTimeValue pairs a timestamp with a nullable reading, and ActivityV2PageModel carries
 * three such series with their totals. AggregateIntervalInHoursPerGroup first truncates every
 * item's time to the hour, in place. It then picks an aggregate for AggregatePerHourOfDay, which
 * groups by hour slot and keeps only groups whose result is not null. Grouping uses only the hour,
 * so readings from different days that fall in the same slot end up in one group.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using System.Linq;
using System.ComponentModel;

namespace BradaRio.Models
{
    [Localizable(false)]
    public class DateTimeValue
    {
        [JsonProperty("time")]
        public DateTime Time { get; set; }

        /// <summary>
        /// Null is allowed. Average, Max and Min skip nulls, and a group whose values are all null
        /// yields null and is dropped.
        /// </summary>
        [JsonProperty("value")]
        public double? Value { get; set; }
    }

    [Localizable(false)]
    public class ActivityV2PageModel
    {
        [JsonProperty("totalActive")]
        public int TotalActive { get; set; }

        [JsonProperty("totalHeat")]
        public int TotalHeat { get; set; }

        [JsonProperty("totalRuminating")]
        public int TotalRuminating { get; set; }

        [JsonProperty("active")]
        public List<DateTimeValue> Active{ get; set; }

        [JsonProperty("heat")]
        public List<DateTimeValue> Heat { get; set; }

        [JsonProperty("rumination")]
        public List<DateTimeValue> Rumination { get; set; }
    }

    /// <summary>
    /// Extensions methods for maintaining additional methods
    ///  with a <see cref="DateTimeValue"/> object.
    /// </summary>
    public static class DateTimeValueExtensions
    {
        /// <summary>
        /// The extension method removes the minutes and seconds of a <see cref="DateTimeValue"/> object.
        /// </summary>
        /// <param name="source">Source.</param>
        public static void RemoveMinutesAndSeconds(this List<DateTimeValue> source)
        {
            // The items are changed in place, so the caller's objects lose their minutes as well.
            // An empty list is left as it is.
            source.ForEach(v =>
            {
                // Keeps the Kind so that UTC or local meaning survives; for example 14:37:12
                // becomes 14:00:00.
                v.Time = new DateTime(v.Time.Year, v.Time.Month, v.Time.Day, v.Time.Hour, 0, 0, 0, v.Time.Kind);
            });
        }

        /// <summary>
        /// The extension method groups a <see cref="DateTimeValue"/> pr hour
        /// with a specific hour interval.
        /// </summary>
        /// <param name="source">Source.</param>
        /// <param name="intervalInHours">Interval in hours.</param>
        /// <param name="method">Method.</param>
        public static List<DateTimeValue> AggregateIntervalInHoursPerGroup(this List<DateTimeValue> source, int intervalInHours, DateTimeValueAggregate method)
        {
            // This runs before the switch, so even an unmatched method hands back the list with
            // its times truncated.
            source.RemoveMinutesAndSeconds();

            switch (method)
            {
                case DateTimeValueAggregate.Average:
                    // A group with only null values averages to null and is removed by the Where
                    // in AggregatePerHourOfDay.
                    return source.AggregatePerHourOfDay(intervalInHours, g => g.Average(v => v.Value));
                
                case DateTimeValueAggregate.Max:
                    return source.AggregatePerHourOfDay(intervalInHours, g => g.Max(v => v.Value));

                case DateTimeValueAggregate.Min:
                    return source.AggregatePerHourOfDay(intervalInHours, g => g.Min(v => v.Value));

                case DateTimeValueAggregate.Sum:
                    // The sum over nullable doubles gives 0 rather than null for an all-null
                    // group, so Sum never drops a group.
                    return source.AggregatePerHourOfDay(intervalInHours, g => g.Sum(v => v.Value));
            }
            
            // Reached only for a method other than the four cases. The input list itself comes
            // back, not a copy.
            return source;

        }

        /// <summary>
        /// The extension method aggregates the dataset to a specific hour interval
        /// by a specific aggregate method.
        /// </summary>
        /// <returns>The per hour of day.</returns>
        /// <param name="source">Source.</param>
        /// <param name="intervalInHours">Interval in hours.</param>
        /// <param name="aggregateMethod">Aggregate method.</param>
        private static List<DateTimeValue> AggregatePerHourOfDay(this List<DateTimeValue> source, int intervalInHours, Func<IGrouping<int, DateTimeValue>, double?> aggregateMethod)
        {
            // An interval of 4 uses the fixed slots in getHourSlot. Any other interval floors the
            // hour to a multiple; for example, interval 3 and hour 14 give 14 / 3 * 3 = 12. An
            // interval of 0 throws on the division. The new time takes its date from the group's
            // first element and its hour from the key. Groups come out in the order their first
            // element appears.
            return source.GroupBy(g => intervalInHours == 4 ? getHourSlot(g.Time.Hour) : g.Time.Hour / intervalInHours * intervalInHours)
                .Select(g => new DateTimeValue 
                { 
                    Time = g.Key == -1 ? g.ElementAt(0).Time : new DateTime(
                        g.ElementAt(0).Time.Year, 
                        g.ElementAt(0).Time.Month,
                        g.ElementAt(0).Time.Day, 
                        g.Key, 
                        0, 
                        0,
                        0,
                        g.ElementAt(0).Time.Kind), 
                    Value = aggregateMethod(g)
                })
                .Where(v => v.Value != null).ToList();
        }

        /// <summary>
        /// Maps each hour of the day to the representative hour of its four-hour block: 2–5→3,
        /// 6–9→9, 10–13→13, 14–17→15, 18–21→21, and 22–1→23. The last block wraps past midnight, so
        /// an hour-0 reading is stamped 23:00 on the date of its group's first element. Hours
        /// outside 0–23 pass through unchanged.
        /// </summary>
        private static int getHourSlot(int hour)
        {
            switch (hour)
            {
                case 2:
                case 3:
                case 4:
                case 5:
                    return 3;
                case 6:
                case 7:
                case 8:
                case 9:
                    return 9;
                case 10:
                case 11:
                case 12:
                case 13:
                    return 13;
                case 14:
                case 15:
                case 16:
                case 17:
                    return 15;
                case 18:
                case 19:
                case 20:
                case 21:
                    return 21;
                case 22:
                case 23:
                case 0:
                case 1:
                    return 23;
                default:
                    return hour;
            }
        }
    }
}
