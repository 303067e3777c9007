/*
 * Supplies default column and alert settings for generic animal lists, on top of
 * BaseAnimalListViewModel. All four column slots start as ChewingActivityHeatColumn, and the alert
 * type starts as None. Each override reads and writes its own private field. Only subclasses can
 * change these values, through the protected setters; AnimalListViewModel, for example, sets
 * AlertType. The constructor passes the parent carousel model and the optional filter expression,
 * which defaults to null, straight to the base class.
 */
using BradaRio.Models;
using BradaRio.Resx;
using BradaRio.Views;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
    public abstract class BaseGenericAnimalListViewModel : BaseAnimalListViewModel
    {
        protected BaseGenericAnimalListViewModel(ModuleCollectionCarouselViewModel parentViewModel, Func<AnimalModel, bool> expression = null)
            : base(parentViewModel, expression)
        {
        }

        /// <summary>
        /// All four column fields share this starting value until a subclass assigns a different
        /// one.
        /// </summary>
        private AnimalListFieldType _firstField = AnimalListFieldType.ChewingActivityHeatColumn;

        public override AnimalListFieldType FirstField
        {
            get => _firstField;
            protected set
            {
                _firstField = value;
            }
        }

        private AnimalListFieldType _secondField = AnimalListFieldType.ChewingActivityHeatColumn;

        public override AnimalListFieldType SecondField
        {
            get => _secondField;
            protected set
            {
                _secondField = value;
            }
        }

        private AnimalListFieldType _thirdField = AnimalListFieldType.ChewingActivityHeatColumn;

        public override AnimalListFieldType ThirdField
        {
            get => _thirdField;
            protected set
            {
                _thirdField = value;
            }
        }

        private AnimalListFieldType _fourthField = AnimalListFieldType.ChewingActivityHeatColumn;

        public override AnimalListFieldType FourthField
        {
            get => _fourthField;
            protected set
            {
                _fourthField = value;
            }
        }

        /// <summary>
        /// None is the unfiltered state, the same value AnimalListViewModel restores when the alert
        /// matches a device alert type.
        /// </summary>
        private AlertType _alertType = AlertType.None;

        public override AlertType AlertType
        {
            get => _alertType;
            protected set
            {
                _alertType = value;
            }
        }
    }
}
