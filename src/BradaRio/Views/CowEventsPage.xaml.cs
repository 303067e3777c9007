/*
 * Builds the events page for one animal. In the background it checks whether AnimalEvents is
 * available, and if the check faults or returns false it pops the modal on the main thread.
 * Meanwhile it resolves control data from a new view model, fills in the selected event kinds,
 * filters the events to show and binds the page to AnimalEvents. If the resolve fails, only the
 * view model is attached.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Threading.Tasks;
using BradaRio.Enums;
using BradaRio.Models;
using BradaRio.Utilities;
using BradaRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    public partial class CowEventsPage : ContentPage
    {
        public CowEventsPage(AnimalModel animal)
        {
            InitializeComponent();

            // The continuation runs off the UI thread, so navigation is marshalled back to it;
            // IsFaulted is checked before Result is read.
            AnimalEvents.IsAvailable().ToTask()
                .ContinueWith( task => { if( task.IsFaulted || !task.Result ) { Device.BeginInvokeOnMainThread( () => { Navigation.PopModalAsync(); BindingContext = null; } ); } } );

            var viewModel = new CowEventsViewModel(animal);
            viewModel.ResolveControlData().Subscribe(control =>
            {
                control?.SelectedEvents.Clear();
                // A cow starts with Heat preselected; any other animal starts with no selection.
                if (animal.IsCow)
                {
                    if(control != null)
                        control.SelectedEvents.Add(CowEvent.Heat);
                }
                if (control != null)
                {
                    control.CalvingTimes.AsFunc(__ => null, times => viewModel.SelectedSubgroup).Maybe(controlData => control.AnimalDetailList = controlData);
                }
                // The array has one element, so the body runs once and copies the view model's
                // selection only when CowEvents and control are both non-null.
                new[] { viewModel.CowEvents }.ToList().ForEach(events =>
                {
                    if (events != null && control != null)
                    {
                        control.SelectedEvents.AddRange(viewModel.SelectedEvents);
                    }
                });
                AnimalEvents.SelectedEvents.Clear();
                AnimalEvents.SelectedEvents.AddRange(control?.SelectedEvents ?? new List<CowEvent>());
                // A Name that does not parse case-insensitively to a CowEvent counts as Unknown.
                // For example, "heat" matches Heat, while an unrecognised name is shown only when
                // Unknown is selected.
                AnimalEvents.ShownEvents = (control?.AnimalDetailList ?? viewModel.CowEvents)
                    .Where(e => AnimalEvents.SelectedEvents.Contains(Enum.TryParse<CowEvent>(e.Name, true, out var kind) ? kind : CowEvent.Unknown)).ToList();
                AnimalEvents.CowEventsListViewModel = viewModel;
                BindingContext = AnimalEvents;
            }, exception => AnimalEvents.CowEventsListViewModel = viewModel );

        }
    }
}
