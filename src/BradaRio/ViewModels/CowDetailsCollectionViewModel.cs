/*
 * Pages through a list of animals with an index: Position selects CurrentAnimal, whose
 * ActualLocation is the Title, and the previous and next commands move it within the list's
 * bounds. CurrentAnimal and Title are computed, so RaisePropChangeForAnimalField must run whenever
 * Position or the list changes. A supplied group stream can replace the list while trying to keep
 * the same animal selected.
 */
namespace BradaRio.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive;
    using ReactiveUI;
    using ReactiveUI.Fody.Helpers;
    using ReactiveUI.Legacy;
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

            this.WhenAnyValue(x => x.Position).Subscribe(_ => RaisePropChangeForAnimalField());
        }

        public CowDetailsCollectionViewModel(IReadOnlyList<AnimalModel> animals, IObservable<GroupModel> group) : this()
        {
            SetAnimals(animals, animals.FirstOrDefault());
            // CurrentAnimal is evaluated before SetAnimals clears the list, so the animal shown
            // when a non-empty group arrives stays selected if it is in the new list.
            group.Where(g => g?.Animals?.Count > 0).Subscribe(g => SetAnimals(g.Animals, CurrentAnimal));
        }

        #endregion

        #region Bindable properties

        public ReactiveList<AnimalModel> List => list;

        [Reactive]
        public int Position { set; get; }

        [Reactive]
        public string Icon { set; get; }

        public string Title => CurrentAnimal?.ActualLocation;

        public AnimalModel CurrentAnimal => Position >= 0 && Position < List.Count ? List[Position] : null;

        [Reactive]
        public bool HasFertility { set; get; }

        [Reactive]
        public bool HasHealth { set; get; }

        public ReactiveCommand<Unit, Unit> PreviousCowCommand => previousCowCommand;

        public ReactiveCommand<Unit, Unit> NextCowCommand => nextCowCommand;

        #endregion

        public void SetAnimals(IReadOnlyList<AnimalModel> list, AnimalModel initialAnimal)
        {
            this.list.Clear();
            this.list.AddRange(list);
            // This is the index of the first entry equal by == to initialAnimal, or 0 when it is
            // not found: with [A, B, C] and B it is 1, and with [X, Y] it is 0.
            this.Position = Enumerable.Range(0, this.List.Count)
                .Select(i => new { initialCow = initialAnimal, Idx = i })
                .FirstOrDefault(x => x.initialCow == this.List[x.Idx])?.Idx ?? 0;
            RaisePropChangeForAnimalField(); // the list changed, also where the position stays
        }

        #region Commands and handlers
        void DecrementPosition()
        {
            // Stays at 0 on the first animal.
            Position = Math.Max(0, Position - 1);
        }

        void IncrementPosition()
        {
            // Clamps to the last index; with an empty list the bound is -1, which CurrentAnimal's
            // range check turns into null.
            Position = Math.Min(List.Count - 1, Position + 1);
        }

        public void RaisePropChangeForAnimalField()
        {
            this.RaisePropertyChanged(nameof(CurrentAnimal));
            this.RaisePropertyChanged(nameof(Title));
        }

        #endregion
    }
}
