/*
 * Splits behaviour records into two time series: activity, as Active plus HighActive, and
 * rumination. Each record yields one point in each list, in input order.
 */
using System.Collections.Generic;
using System.Linq;

namespace BradaRio.Models
{
    public class BehaviourDataModel
    {
        public BehaviourDataModel(List<BehaviourModel> behaviour)
        {
            ActivitiesData = behaviour.Select(b => new DateTimeValue { Time = b.Time, Value = b.Active + b.HighActive }).ToList();
            RuminatingData = behaviour.Select(b => new DateTimeValue { Time = b.Time, Value = b.Ruminating }).ToList();
        }

        public List<DateTimeValue> ActivitiesData { get; }

        public List<DateTimeValue> RuminatingData { get; }
    }
}
