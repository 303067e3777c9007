/*
 * Presents the "All animals" list. It filters that list according to an alert type that the user
 * device has not claimed.
 */
using BradaRio.Models;
using BradaRio.Resx;
using BradaRio.Views;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
    public class AnimalListViewModel : BaseGenericAnimalListViewModel
    {
        [Reactive]
        public override string Title { get; set; }

        [Reactive]
        public override string Icon { get; set; }

        public AnimalListViewModel(ModuleCollectionCarouselViewModel parentViewModel) : base(parentViewModel)
        {
            Title = "All animals";
        }

        /// <summary>
        /// If alertType equals neither device alert type, only animals with a nonzero
        /// InvestigateStatus remain and AlertType is set to it. If it matches either one, every
        /// animal is shown and AlertType is reset to None. For example, with device alerts 2 and 3,
        /// a value of 5 filters the list and a value of 3 clears the filter. With no UserDevice,
        /// both alerts are null, so any value filters the list.
        /// </summary>
        private void HandleAlertChange(int alertType)
        {
            var alert1 = UserDevice?.AlertType1;
            var alert2 = UserDevice?.AlertType2;
            if ((alertType != alert1) && (alertType != alert2))
            {
                FilteredAnimals = Animals.Where(x => 0 != x.InvestigateStatus).ToList();
                AlertType = (BradaRio.Views.AlertType)alertType;
                return;
            }

            FilteredAnimals = Animals.ToList();
            AlertType = BradaRio.Views.AlertType.None;
        }
    }
}
