/*
 * Adds constructors and JsonIgnore values to the chart page models, so only the server's own
 * fields are serialized. ChartData turns the animal's measurements into periods running to the
 * next measurement, with the last one ending at its own time. For example times 8:00, 9:00 and
 * 10:00 give 8–9, 9–10 and 10–10.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace BradaRio.Models
{
    public partial class AnimalPageModel
    {
        /// <summary>
        /// Leaves AnimalId and Title at their defaults, as those get-only values are set only by
        /// the other constructor.
        /// </summary>
        public AnimalPageModel()
        {
        }

        public AnimalPageModel(int animalId, string title)
        {
            AnimalId = animalId;
            Title = title;
        }

        [JsonIgnore]
        public int AnimalId { get; }

        [JsonIgnore]
        public string Title { get; }
    }

    public partial class BehaviourPageModel
    {
        public BehaviourPageModel()
        {
        }

        public BehaviourPageModel(int animalId, string title)
        {
            AnimalId = animalId;
            Title = title;
        }

        public static BehaviourPageModel EmptyModel => new BehaviourPageModel { Behaviour = new List<BehaviourModel>() };

        [JsonIgnore]
        public int AnimalId { get; }

        [JsonIgnore]
        public string Title { get; }

        /// <summary>
        /// Built anew at each read, treating a null Behaviour as no records.
        /// </summary>
        [JsonIgnore]
        public BehaviourDataModel Data => new BehaviourDataModel(Behaviour ?? new List<BehaviourModel>());
    }

    public partial class TemperaturePageModel
    {
        // The latest temperature of the animal, and the range its group's temperatures spanned.
        [JsonIgnore]
        public double? Temperature => AnimalTemperatures?.LastOrDefault(t => t.Value != null)?.Value;

        /// <summary>
        /// Null when there are no group temperatures. Min and Max over nullable values skip null
        /// entries.
        /// </summary>
        [JsonIgnore]
        public double? MinValue => GroupTemperatures?.Min(t => t.Value);

        [JsonIgnore]
        public double? MaxValue => GroupTemperatures?.Max(t => t.Value);

        // The periods between the animal's measurements.
        [JsonIgnore]
        public List<TemperaturePeriod> ChartData => (AnimalTemperatures ?? new List<DateTimeValue>())
            .Select((t, i) => new TemperaturePeriod { EventStart = t.Time, EventEnd = i + 1 < AnimalTemperatures.Count ? AnimalTemperatures[i + 1].Time : t.Time })
            .ToList();
    }
}
