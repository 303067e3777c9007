namespace BradaRio.ViewModels
{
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

        void OnCowAdded(AnimalModel cow)
        {
        }
    }
}
