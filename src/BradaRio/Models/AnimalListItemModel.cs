/*
 * Computes each column's text from the wrapped AnimalModel on every read, writing a dash where a
 * value is missing or doesn't apply. Any property change of the animal is relayed as a change with
 * a null name, which tells bindings to re-read all properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using BradaRio.Enums;
using BradaRio.Extensions;

namespace BradaRio.Models
{
    // One row of a cow list: the fields the row shows (AnimalListFieldType names), as text, from the animal it wraps.
    public class AnimalListItemModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public AnimalModel Animal { get; }

        public AnimalListItemModel(AnimalModel animal)
        {
            Animal = animal;
            Animal.PropertyChanged += (sender, e) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }

        /// <summary>
        /// Dry takes precedence over pregnant. The text is the chosen status's Description
        /// attribute, or null when it has none.
        /// </summary>
        public string FertilityState =>
            (Animal.IsDry ? FertilityStatus.Droogzetten : Animal.Pregnant ? FertilityStatus.Drachtigheidstest_Positief : FertilityStatus.Geen)
            .GetAttribute<DescriptionAttribute>()?.Description;

        public string DaysInMilking => Text(Animal.DaysInLactation);

        public string LactationNumber => Animal.IsCow ? Animal.LactationNr.ToString() : "-";

        public string DaysBeforeCalving => Text(Animal.DaysToCalving);

        /// <summary>
        /// Years come from 365-day blocks and months from 30-day blocks of the remainder, capped at
        /// 11. For example 400 days gives 1y 1m, and 725 days (12 raw months) gives 1y 11m.
        /// </summary>
        public string Age => Animal.AgeInDays is int days ? $"{days / 365}y {Math.Min(days % 365 / 30, 11)}m" : "-";

        public string NumberOfInseminations => Text(Animal.NumberOfInseminations);

        public string DaysSinceLastPregnancy => Animal.Pregnant ? DaysSince(Animal.LastInseminationDate) : "-";

        public string DaysSinceLastInseminationDate => DaysSince(Animal.LastInseminationDate);

        /// <summary>
        /// With no alerts, DefaultIfEmpty makes the column show the description of
        /// AlertLevel.Normal.
        /// </summary>
        public string ChewingActivityHeatColumn =>
            (Animal.Alerts ?? new List<AlertModel>()).Select(alert => alert.HeatLevel).DefaultIfEmpty(AlertLevel.Normal).Max()
            .GetAttribute<DescriptionAttribute>()?.Description;

        // The alert icon of the row: heat, health, both (any) or none.
        public BradaRio.Views.AlertType AlertType
        {
            get
            {
                var types = (Animal.Alerts ?? new List<AlertModel>()).Select(a => a.AlertType).Where(t => t != BradaRio.Views.AlertType.None).Distinct().ToList();
                // None entries are removed first, so one distinct kind shows its own icon and two
                // or more distinct kinds show Any.
                return types.Count == 0 ? BradaRio.Views.AlertType.None : types.Count == 1 ? types[0] : BradaRio.Views.AlertType.Any;
            }
        }

        private static string Text(int? value) => value?.ToString() ?? "-";

        /// <summary>
        /// Counts whole calendar days up to today, so a date of yesterday gives 1.
        /// </summary>
        private static string DaysSince(DateTime? date) => Text(date == null ? (int?)null : (int)(DateTime.Today - date.Value.Date).TotalDays);
    }
}
