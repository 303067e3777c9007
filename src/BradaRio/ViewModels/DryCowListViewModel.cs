/*
 * Specializes the shared animal list view model for dry cows. It passes a => a.IsDry as the base
 * filter and fixes the title. The field and alert properties are backed by private fields with
 * protected setters, so only this class and its subclasses can assign which columns and alert the
 * list uses.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Legacy;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Linq;
using BradaRio.Views;
using BradaRio.Models;
using Xamarin.Forms;
using BradaRio.Services;
using BradaRio.Utilities;
using Akavache;

namespace BradaRio.ViewModels
{
    public class DryCowListViewModel : BaseAnimalListViewModel
    {
        /// <summary>
        /// The predicate goes to the base, which decides when it is applied. Title is set after the
        /// base constructor runs.
        /// </summary>
        public DryCowListViewModel(ModuleCollectionCarouselViewModel parentViewModel)
            : base(parentViewModel, a => a.IsDry)
        {
            Title = "Dry cows";
        }

        private AnimalListFieldType first;
        private AnimalListFieldType second;
        private AnimalListFieldType third;
        private AnimalListFieldType fourth;
        private AlertType alert;

        private string WEBSERVICE_RESULT_SUCCESS;
        private string WEBSERVICE_RESULT_FAIL;

        [Reactive]
        public override string Title { get; set; }
        [Reactive]
        public override string Icon { get; set; }
        /// <summary>
        /// Each getter returns the last value assigned through its protected setter, or the enum
        /// default until one is assigned.
        /// </summary>
        public override AnimalListFieldType FirstField { get => first; protected set => first = value; }
        public override AnimalListFieldType SecondField { get => second; protected set => second = value; }
        public override AnimalListFieldType ThirdField { get => third; protected set => third = value; }
        public override AnimalListFieldType FourthField { get => fourth; protected set => fourth = value; }
        public override AlertType AlertType { get => alert; protected set => alert = value; }

        private void WarnUser(int unit)
        {
        }
    }
}
