using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Views;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Legacy;
using Splat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace BradaRio.ViewModels
{
    public class HealthAlertListViewModel : BaseGenericAnimalListViewModel, IHasAlertedAnimalsList
    {
        private bool _customerSorted = false;
        [Reactive]
        public override string Title { set; get; }
        [Reactive]
        public override string Icon { set; get; }
        public override AlertType AlertType { protected set; get; } = AlertType.Health;

        public IReactiveDerivedList<AnimalModel> AlertedAnimalsList
        {
            get => AnimalsList; set => AnimalsList = value;
        }

        public override IReadOnlyList<AnimalModel> ActualAnimalList => AlertedAnimalsList.ToList();

        public HealthAlertListViewModel(ModuleCollectionCarouselViewModel parent) : base(parent)
        {
            Title = "Health alerts";
            parent.WhenAnyValue(x => x.SelectedGroup).Subscribe(group => SelectedGroup = group);

            this.WhenAnyValue(x => x.SelectedGroup).Subscribe(_ => UpdateList());

            AlertedAnimalsList.WhenAnyValue(x => x.Count).
                ObserveOn(RxApp.MainThreadScheduler).
                Subscribe(_count => Count = _count);

            SortByAnimalCommand.Subscribe(unit => _customerSorted = true, ex =>
            {
                this.Log().Error(ex, "Error while sorting.");
#if DEBUG
                throw (ex);
#endif
            });
        }
    }
}
