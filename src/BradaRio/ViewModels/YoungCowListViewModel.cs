/*
 * Lists only young stock, passing its base list a filter for animals whose IsCow is false, and
 * sets the tab title.
 */
using BradaRio.Views;
using ReactiveUI.Fody.Helpers;

namespace BradaRio.ViewModels
{
    public class YoungCowListViewModel : BaseAnimalListViewModel
    {
        public YoungCowListViewModel(ModuleCollectionCarouselViewModel parentViewModel)
            : base(parentViewModel, a => !a.IsCow)
        {
            Title = "Young stock";
        }

        /// <summary>
        /// [Reactive] makes Title and Icon raise change notifications, so the title set in the
        /// constructor reaches bindings.
        /// </summary>
        [Reactive]
        public override string Title { get; set; }

        [Reactive]
        public override string Icon { get; set; }

        /// <summary>
        /// The field-type and alert properties are plain auto-properties with no change
        /// notification.
        /// </summary>
        public override AnimalListFieldType FirstField { get; protected set; }

        public override AnimalListFieldType SecondField { get; protected set; }

        public override AnimalListFieldType ThirdField { get; protected set; }

        public override AnimalListFieldType FourthField { get; protected set; }

        public override AlertType AlertType { get; protected set; }
    }
}
