using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BradaRio.ChartModels;
using BradaRio.Services;
using Newtonsoft.Json;
using Splat;

namespace BradaRio.Models
{
    // The page-model halves of the chart DTOs: made for an animal, they fetch its data, feed their chart and report back.
    internal static class ChartPageLoader
    {
        public static async Task<T> FetchAsync<T>(Func<IIBradaRioService, string, string, Task<T>> fetch, int days)
        {
            await Task.Yield(); // the caller sets OnSuccess/OnFailure right after the constructor
            var api = await Locator.Current.GetService<IBradaRioApiServiceFactory>().GetInstance().ConfigureAwait(false);
            return await fetch(api, DateTime.Today.AddDays(1 - days).ToString("yyyy-MM-dd"), DateTime.Today.AddDays(1).ToString("yyyy-MM-dd")).ConfigureAwait(false);
        }
    }

    public partial class AnimalPageModel
    {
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

    public class ActivityPageModel
    {
        public ActivityPageModel(int animalId, string title)
        {
            AnimalId = animalId;
            Title = title;
        }

        public int AnimalId { get; }

        public string Title { get; }
    }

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

    public partial class BehaviourPageModel : ModelBase
    {
        private BaseChartModel _chartModel;

        public BehaviourPageModel()
        {
        }

        public BehaviourPageModel(int animalId, string title)
        {
            AnimalId = animalId;
            Title = title;
        }

        // Daily behaviour of the last week, or (byHour) hourly behaviour of the last two days.
        public BehaviourPageModel(AnimalModel animal, bool byHour = false) : this(animal.IdAnimal, null)
        {
            Load(byHour);
        }

        public static BehaviourPageModel EmptyModel => new BehaviourPageModel { Behaviour = new List<BehaviourModel>() };

        [JsonIgnore]
        public int AnimalId { get; }

        [JsonIgnore]
        public string Title { get; }

        [JsonIgnore]
        public Action<BehaviourPageModel> OnSuccess { get; set; }

        [JsonIgnore]
        public Action<Exception> OnFailure { get; set; }

        [JsonIgnore]
        public BaseChartModel ChartModel { get => _chartModel; private set => Set(ref _chartModel, value); }

        [JsonIgnore]
        public BehaviourDataModel Data => new BehaviourDataModel(Behaviour ?? new List<BehaviourModel>());

        private async void Load(bool byHour)
        {
            try
            {
                var page = await ChartPageLoader.FetchAsync((api, from, to) => byHour
                    ? api.GetAnimalBehaviourByHour(AnimalId, from, to)
                    : api.GetAnimalBehaviour(AnimalId, from, to), byHour ? 2 : 7);
                Total = page.Total;
                Behaviour = page.Behaviour ?? new List<BehaviourModel>();
                if (byHour)
                {
                    var chart = new BehaviourByHourChartModel();
                    chart.SetData(Behaviour);
                    ChartModel = chart;
                }
                else
                {
                    var chart = new BehaviourChartModel();
                    chart.SetData(Behaviour);
                    ChartModel = chart;
                }
            }
            catch (Exception e)
            {
                OnFailure?.Invoke(e);
                return;
            }
            OnSuccess?.Invoke(this);
        }
    }

    public partial class TemperaturePageModel : ModelBase
    {
        private TemperatureChartModel _chartModel;

        public TemperaturePageModel()
        {
        }

        // Temperatures of the animal and its group over the last week.
        public TemperaturePageModel(AnimalModel animal)
        {
            Load(animal.IdAnimal);
        }

        [JsonIgnore]
        public Action<TemperaturePageModel> OnSuccess { get; set; }

        [JsonIgnore]
        public Action<Exception> OnFailure { get; set; }

        [JsonIgnore]
        public TemperatureChartModel ChartModel { get => _chartModel; private set => Set(ref _chartModel, value); }

        // The latest temperature of the animal, and the range its group's temperatures spanned.
        [JsonIgnore]
        public double? Temperature => AnimalTemperatures?.LastOrDefault(t => t.Value != null)?.Value;

        [JsonIgnore]
        public double? MinValue => GroupTemperatures?.Min(t => t.Value);

        [JsonIgnore]
        public double? MaxValue => GroupTemperatures?.Max(t => t.Value);

        // The periods between the animal's measurements.
        [JsonIgnore]
        public List<TemperaturePeriod> ChartData => (AnimalTemperatures ?? new List<DateTimeValue>())
            .Select((t, i) => new TemperaturePeriod { EventStart = t.Time, EventEnd = i + 1 < AnimalTemperatures.Count ? AnimalTemperatures[i + 1].Time : t.Time })
            .ToList();

        private async void Load(int animalId)
        {
            try
            {
                var page = await ChartPageLoader.FetchAsync((api, from, to) => api.GetAnimalTemperature(animalId, from, to), 7);
                AnimalTemperatures = page.AnimalTemperatures ?? new List<DateTimeValue>();
                GroupTemperatures = page.GroupTemperatures ?? new List<DateTimeValue>();
                TotalAnimalTemperatures = page.TotalAnimalTemperatures;
                TotalGroupTemperatures = page.TotalGroupTemperatures;
                var chart = new TemperatureChartModel();
                chart.SetAnimalTemperatureData(AnimalTemperatures);
                chart.SetGroupTemperatureData(GroupTemperatures);
                ChartModel = chart;
            }
            catch (Exception e)
            {
                OnFailure?.Invoke(e);
                return;
            }
            OnSuccess?.Invoke(this);
        }
    }

    public class TemperaturePeriod
    {
        public DateTime? EventStart { get; set; }

        public DateTime? EventEnd { get; set; }
    }
}
