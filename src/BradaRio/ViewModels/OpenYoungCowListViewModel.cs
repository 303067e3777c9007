/*
 * Configures the shared animal list so that it keeps only animals that are neither cows nor
 * pregnant.
 */
using BradaRio.Models;
using BradaRio.Utilities;
using BradaRio.Views;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace BradaRio.ViewModels
{
    public class OpenYoungCowListViewModel : BaseAnimalListViewModel
    {
        /// <summary>
        /// The predicate passed to the base keeps an animal only when IsCow and Pregnant are both
        /// false, so a pregnant heifer is excluded.
        /// </summary>
        public OpenYoungCowListViewModel(ModuleCollectionCarouselViewModel parentViewModel)
            : base(parentViewModel, a => !a.IsCow && !a.Pregnant)
        {
            Title = "Open young stock";
        }

        /// <summary>
        /// ReactiveUI.Fody weaves change notification into this setter.
        /// </summary>
        [Reactive] public override string Title { get; set; }

        [Reactive] public override string Icon { get; set; }

        /// <summary>
        /// The field and alert overrides are plain auto-properties and keep their default values
        /// here.
        /// </summary>
        public override AnimalListFieldType FirstField { get; protected set; }

        public override AnimalListFieldType SecondField { get; protected set; }

        public override AnimalListFieldType ThirdField { get; protected set; }

        public override AnimalListFieldType FourthField { get; protected set; }

        public override AlertType AlertType { get; protected set; }
    }
}
