/*
 * Lists the close-up cows: the base list is narrowed to animals whose DaysToCalving lies from 0
 * through Configurator.CloseUpDays, both ends included, and the title is fixed in the constructor.
 */
namespace BradaRio.ViewModels
{
    using BradaRio.Translations;
    using Xamarin.Forms;
    using ReactiveUI.Fody.Helpers;
    using BradaRio.Models;
    using BradaRio.Views;

    public class CloseUpCowListViewModel : BaseAnimalListViewModel
    {
        /// <summary>
        /// If CloseUpDays is 21, a cow due in 21 days is listed, one due in 22 days is not, and one
        /// with a negative DaysToCalving is left out.
        /// </summary>
        public CloseUpCowListViewModel(ModuleCollectionCarouselViewModel parentViewModel)
            : base(parentViewModel, a => a.DaysToCalving >= 0 && a.DaysToCalving <= Services.Configurator.CloseUpDays)
        {
            Title = "Close-up cows";
        }

        #region Fields

        private AnimalListFieldType firstField;
        private AnimalListFieldType secondField;
        private AnimalListFieldType thirdField;
        private AnimalListFieldType fourthField;
        private AlertType alertType;
        private string title;
        private string icon;

        #endregion

        #region Bindable properties

        /// <summary>
        /// [Reactive] makes assignments to these overrides raise change notifications.
        /// </summary>
        [Reactive]
        public override string Title { get; set; }

        [Reactive]
        public override string Icon { get; set; }

        #endregion

        public override AnimalListFieldType FirstField { get; protected set; }

        public override AnimalListFieldType SecondField { get; protected set; }

        public override AnimalListFieldType ThirdField { get; protected set; }

        public override AnimalListFieldType FourthField { get; protected set; }

        public override AlertType AlertType { get; protected set; }
    }
}
