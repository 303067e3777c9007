using System.Reactive.Linq;
using System.Reactive.Subjects;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Akavache;
using Xamarin.IconFont;
using Xamarin.IconFont.MaterialIcons;
using Rg.Plugins.Popup.Services;
using Mapster;
using Splat;
using BradaRio.Core;
using BradaRio;
using BradaRio.Models;
using BradaRio.Views;
using BradaRio.Common;
using BradaRio.Core.Deployment;
using BradaRio.Core.Mapping;
using BradaRio.Core.Models;
using BradaRio.Infrastructure.Shared.Interface;
using BradaRio.Infrastructure.Shared.Service.Interface;
using BradaRio.Resources;
using BradaRio.Translations;
using BradaRio.Utilities;
using BradaRio.Utilities.Ui;


namespace BradaRio.ViewModels
{
    public class MilkingCowListViewModel : BaseAnimalListViewModel
    {
        AnimalListFieldType firstField;
        AnimalListFieldType secondField;
        AnimalListFieldType thirdField;
        AnimalListFieldType fourthField;
        AlertType animalAlert;
        [Reactive]
        public override string Title { get; set; }
        [Reactive]
        public override string Icon { get; set; }
        public override AnimalListFieldType FirstField { protected set; get; }
        public override AnimalListFieldType SecondField { protected set; get; }
        public override AnimalListFieldType ThirdField { protected set; get; }
        public override AnimalListFieldType FourthField { protected set; get; }
        public override AlertType AlertType { protected set; get; }
    }
}
