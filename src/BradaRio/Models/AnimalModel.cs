/*
 * Maps an animal, its organization and its alerts from the server's JSON. Id, AnimalID and
 * AnimalId all read and write IdAnimal, which alone is serialized. IdAnimal raises PropertyChanged
 * through ModelBase.Set, and so does UserAcknowledgedAlert; the plain auto-properties don't. Both
 * alert methods treat a null Alerts as empty. ToString gives null when there is no animal number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace BradaRio.Models
{
    public class OrganizationModel
    {
        [JsonProperty("name")]
        public string Name { get; set; }
    }

    public class AnimalModel : ModelBase
    {
        private int _idAnimal;
        private bool _userAcknowledgedAlert;

        /// <summary>
        /// Set skips the event when the id is unchanged.
        /// </summary>
        [JsonProperty("id")]
        public int IdAnimal { get => _idAnimal; set => Set(ref _idAnimal, value); }

        [JsonIgnore]
        public int Id { get => IdAnimal; set => IdAnimal = value; }

        [JsonIgnore]
        public int AnimalID { get => IdAnimal; set => IdAnimal = value; }

        [JsonIgnore]
        public int AnimalId { get => IdAnimal; set => IdAnimal = value; }

        [JsonProperty("animalNr")]
        public int? AnimalNr { get; set; }

        [JsonProperty("internalNumber")]
        public string Internal_Number { get; set; }

        [JsonProperty("regNr")]
        public string Identifier { get; set; }

        [JsonProperty("companyId")]
        public int CompanyId { get; set; }

        [JsonProperty("macAddress")]
        public string DeviceIdentifier { get; set; }

        /// <summary>
        /// Defaults to true, so JSON without isCow yields a cow.
        /// </summary>
        [JsonProperty("isCow")]
        public bool IsCow { get; set; } = true;

        [JsonProperty("actualLocation")]
        public string ActualLocation { get; set; }

        [JsonProperty("investigateStatus")]
        public int InvestigateStatus { get; set; }

        [JsonProperty("lactationNr")]
        public int LactationNr { get; set; }

        [JsonProperty("isDry")]
        public bool IsDry { get; set; }

        [JsonProperty("pregnant")]
        public bool Pregnant { get; set; }

        [JsonProperty("daysInLactation")]
        public int? DaysInLactation { get; set; }

        [JsonProperty("daysToCalving")]
        public int? DaysToCalving { get; set; }

        [JsonProperty("ageInDays")]
        public int? AgeInDays { get; set; }

        [JsonProperty("birthDate")]
        public DateTime? BirthDate { get; set; }

        [JsonProperty("numberOfInseminations")]
        public int? NumberOfInseminations { get; set; }

        [JsonProperty("lastInseminationDate")]
        public DateTime? LastInseminationDate { get; set; }

        [JsonProperty("organization")]
        public OrganizationModel Organization { get; set; }

        /// <summary>
        /// Starts empty, but an explicit null in the JSON replaces the list with null, which the
        /// methods below guard against.
        /// </summary>
        [JsonProperty("alerts")]
        public List<AlertModel> Alerts { get; set; } = new List<AlertModel>();

        /// <summary>
        /// Changed only by RecalculateIntensity, so it keeps its old value after Alerts changes
        /// until that method runs again.
        /// </summary>
        [JsonIgnore]
        public double Intensity { get; private set; }

        [JsonProperty("isBeingSynced")]
        public bool IsBeingSynced { get; set; }

        [JsonIgnore]
        public bool UserAcknowledgedAlert { get => _userAcknowledgedAlert; set => Set(ref _userAcknowledgedAlert, value); }

        public void MergeRedundantAlerts()
        {
            // Alerts sharing time, heat level and health level form one group, and one alert per
            // group is kept. Every member of a group has the same time, so the ordering leaves the
            // group's first alert in list order.
            Alerts = (Alerts ?? new List<AlertModel>())
                .GroupBy(a => new { a.AlertDateTime, a.HeatLevel, a.HealthLevel })
                .Select(g => g.OrderByDescending(a => a.AlertDateTime).First())
                .ToList();
        }

        public void RecalculateIntensity()
        {
            // Each alert adds its health and heat levels as numbers, plus its heat alert value
            // divided by 100, or zero when that is absent. For example levels 2 and 3 with no
            // value add 5.
            Intensity = (Alerts ?? new List<AlertModel>()).Sum(a => (double)a.HealthLevel + (double)a.HeatLevel + (a.HeatAlertValue ?? 0) / 100);
        }

        // The animal as a page title shows it: its animal number.
        public override string ToString() => AnimalNr?.ToString();
    }
}
