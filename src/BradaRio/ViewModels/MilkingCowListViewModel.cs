/*
 * Lists the milking cows. It hands the parent carousel view model and a filter to
 * BaseAnimalListViewModel, which decides the rows, and sets the page title. The title, icon, field
 * types and alert type are overrides of base members.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Akavache;
using Splat;
using BradaRio;
using BradaRio.Models;
using BradaRio.Views;
using BradaRio.Translations;
using BradaRio.Utilities;


namespace BradaRio.ViewModels
{
    public class MilkingCowListViewModel : BaseAnimalListViewModel
    {
        public MilkingCowListViewModel(ModuleCollectionCarouselViewModel parentViewModel)
            : base(parentViewModel, a => a.IsCow && !a.IsDry)
        {
            // Title is a [Reactive] override, so this assignment and any later change notify
            // bindings.
            Title = "Milking cows";
        }

        AnimalListFieldType firstField;
        AnimalListFieldType secondField;
        AnimalListFieldType thirdField;
        AnimalListFieldType fourthField;
        AlertType animalAlert;
        [Reactive]
        public override string Title { get; set; }
        [Reactive]
        public override string Icon { get; set; }
        /// <summary>
        /// Setters are protected, so these values can be assigned within the class hierarchy but
        /// not from views.
        /// </summary>
        public override AnimalListFieldType FirstField { protected set; get; }
        public override AnimalListFieldType SecondField { protected set; get; }
        public override AnimalListFieldType ThirdField { protected set; get; }
        public override AnimalListFieldType FourthField { protected set; get; }
        public override AlertType AlertType { protected set; get; }
    }
}
