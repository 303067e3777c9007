using BradaRio.Converters;
using BradaRio.Models;
using BradaRio.Resx;
using BradaRio.Views;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
    public abstract class BaseGenericAnimalListViewModel : BaseAnimalListViewModel
    {
        private AnimalListFieldType _firstField = AnimalListFieldType.ChewingActivityHeatColumn;

        public override AnimalListFieldType FirstField
        {
            protected set
            {
                _firstField = value;
            }
        }

        private AnimalListFieldType _secondField = AnimalListFieldType.ChewingActivityHeatColumn;

        public override AnimalListFieldType SecondField
        {
            protected set
            {
                _secondField = value;
            }
        }

        private AnimalListFieldType _thirdField = AnimalListFieldType.ChewingActivityHeatColumn;

        public override AnimalListFieldType ThirdField
        {
            protected set
            {
                _thirdField = value;
            }
        }

        private AnimalListFieldType _fourthField = AnimalListFieldType.ChewingActivityHeatColumn;

        public override AnimalListFieldType FourthField
        {
            protected set
            {
                _fourthField = value;
            }
        }

        private AlertType _alertType = AlertType.None;

        public override AlertType AlertType
        {
            protected set
            {
                _alertType = value;
            }
        }
    }
}
