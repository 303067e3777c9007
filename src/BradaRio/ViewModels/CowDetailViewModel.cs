/*
 * Shows one animal's details and keeps them current: changing CowToShow re-derives Title and the
 * Details rows, and the static Interop.CowAdded event swaps in a newer copy of the same animal.
 * Interop holds that static event, and every CowDetailViewModel instance subscribes to it.
 */
namespace BradaRio.ViewModels
{
    using System;
    using System.Collections.Generic;
    using BradaRio.Extensions;
    using BradaRio.Services;
    using ReactiveUI;
    using ReactiveUI.Fody.Helpers;
    using BradaRio.Models;
    using Xamarin.Forms;

    public class CowDetailViewModel : ReactiveObject
    {
        #region Fields

        private AnimalModel cowToShow;
        private string icon;
        private string title;
        private List<KeyValuePair<string, string>> details;

        #endregion



        #region Constructor

        public CowDetailViewModel()
        {
            Interop.CowAdded += OnCowAdded;

            // WhenAnyValue fires at once with the current value, so Details starts as an empty
            // list instead of null; AnimalNr 412 gives the Title "#412".
            this.WhenAnyValue(x => x.CowToShow).Subscribe(cow =>
            {
                Title = cow == null ? null : $"#{cow.AnimalNr}";
                Details = cow == null ? new List<KeyValuePair<string, string>>() : new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("Animal number", cow.AnimalNr?.ToString()),
                    new KeyValuePair<string, string>("Registration", cow.Identifier),
                    new KeyValuePair<string, string>("Location", cow.ActualLocation),
                    new KeyValuePair<string, string>("Sensor", cow.DeviceIdentifier),
                };
            });
        }

        public CowDetailViewModel(AnimalModel CowToShow) : this()
        {
            this.CowToShow = CowToShow;
        }

        #endregion

        #region Bindable properties

        [Reactive]
        public AnimalModel CowToShow { set; get; }

        [Reactive]
        public string Icon { set; get; }

        [Reactive]
        public string Title { set; get; }

        [Reactive]
        public List<KeyValuePair<string, string>> Details { set; get; }

        #endregion

        /// <summary>
        /// Matches by Id, not by reference, so an updated copy of the shown animal replaces it; a
        /// null cow, or no cow shown, changes nothing.
        /// </summary>
        void OnCowAdded(AnimalModel cow)
        {
            if (CowToShow != null && cow?.Id == CowToShow.Id)
            {
                CowToShow = cow;
            }
        }
    }
}

namespace BradaRio.Services
{
    using BradaRio.Models;

    // Tells open views that an animal was added or changed on this device.
    public static class Interop
    {
        public static event System.Action<AnimalModel> CowAdded;

        /// <summary>
        /// Handlers run synchronously on the raising thread; with no subscribers the call does
        /// nothing.
        /// </summary>
        public static void RaiseCowAdded(AnimalModel cow) => CowAdded?.Invoke(cow);
    }
}
