namespace BradaRio.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive;
    using BradaRio.Translations;
    using ReactiveUI;
    using ReactiveUI.Fody.Helpers;
    using ReactiveUI.Legacy;
    using BradaRio.Repositories;
    using BradaRio.Models;
    using BradaRio.Services;
    using System.Reactive.Linq;

    public class CowDetailsCollectionViewModel : ReactiveObject
    {
        #region Fields

        private readonly ReactiveList<AnimalModel> list;

        private readonly ReactiveCommand<Unit, Unit> previousCowCommand;
        private readonly ReactiveCommand<Unit, Unit> nextCowCommand;

        private int position;
        private string icon;
        private bool hasFertility;
        private bool hasHealth;

        #endregion

        #region Constructor

        public CowDetailsCollectionViewModel()
        {
            list = new ReactiveList<AnimalModel>();

            previousCowCommand = ReactiveCommand.Create(DecrementPosition);
            nextCowCommand = ReactiveCommand.Create(IncrementPosition);
        }

        #endregion

        #region Bindable properties

        public ReactiveList<AnimalModel> List => list;

        [Reactive]
        public int Position { set; get; }

        [Reactive]
        public string Icon { set; get; }

        public string Title => List[Position].ActualLocation;

        public AnimalModel CurrentAnimal => List[Position];

        [Reactive]
        public bool HasFertility { set; get; }

        [Reactive]
        public bool HasHealth { set; get; }

        public ReactiveCommand<Unit, Unit> PreviousCowCommand => previousCowCommand;

        public ReactiveCommand<Unit, Unit> NextCowCommand => nextCowCommand;

        #endregion

        public void SetAnimals(IReadOnlyList<AnimalModel> list, AnimalModel intialAnimal)
        {
            this.list.AddRange(list);
            var startertab = 0;
            startertab  = Enumerable.Range(0, this.List.Count)
                .Select(i => new { intialCow = intialAnimal, Idx = i })
                .FirstOrDefault(x => x.intialCow == this.List[x.Idx])?.Idx ?? 0;

            this.Position = startertab;
        }

        #region Commands and handlers
        void DecrementPosition()
        {
        }

        void IncrementPosition()
        {
        }

        #endregion
    }
}
