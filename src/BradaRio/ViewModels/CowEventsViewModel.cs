/*
 * Loads the past year of one animal's events through the API service and exposes them as a
 * reactive list, along with derived views such as calving dates and the events since the last
 * calving. The constructor wires a refresh command whose IsExecuting stream drives IsRefreshing,
 * and IsRefreshing in turn disables the command while a load runs. Each result replaces Events,
 * and failures are logged and clear the busy flag. A load starts on the main thread at
 * construction and again whenever UpdateEvents publishes. ResolveControlData waits for the first
 * non-null Events before it builds control data.
 */
using BradaRio.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Legacy;
using System;
using System.Collections.Generic;
using System.Linq;
using BradaRio.Enums;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using Splat;
using BradaRio.Models;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
    public class CowEventsViewModel : ReactiveObject
    {
        [Reactive]
        public AnimalModel CowToShow { get; set; }
        [Reactive]
        public string Title { get; set; }
        [Reactive]
        public string Icon { get; set; }
        [Reactive]
        public bool IsRefreshing { get; set; }
        [Reactive]
        public ReactiveList<CowEventModel> Events { get; set; }
        public ReactiveCommand<Unit, CowEventsPageModel> RefreshEvents { get; private set; }

        /// <summary>
        /// Copies Events into a new list, or gives an empty list while Events is null, so the
        /// derived members below never see null.
        /// </summary>
        public List<CowEventModel> CowEvents => Events?.ToList() ?? new List<CowEventModel>();

        // The kinds of the shown events, and the events since the last calving.
        public IEnumerable<CowEvent> SelectedEvents => CowEvents.Select(e => Enum.TryParse<CowEvent>(e.Name, true, out var kind) ? kind : CowEvent.Unknown).Distinct();

        /// <summary>
        /// Keeps events dated on or after the latest calving. With calvings in March and September,
        /// only events from the September date onward remain. With no calving, DefaultIfEmpty
        /// supplies DateTime.MinValue, so every event is kept.
        /// </summary>
        public List<CowEventModel> SelectedSubgroup => CowEvents.Where(e => e.Date >= CalvingTimes().DefaultIfEmpty(DateTime.MinValue).Max()).ToList();

        /// <summary>
        /// Take(1) makes this emit at most once, when Events is first non-null, and then complete.
        /// Later refreshes that replace Events do not produce new control data.
        /// </summary>
        public IObservable<CowEventsControlData> ResolveControlData() =>
            this.WhenAnyValue(x => x.Events).Where(events => events != null).Take(1)
                .Select(_ => new CowEventsControlData { CalvingTimes = CalvingTimes(), AnimalDetailList = CowEvents });

        /// <summary>
        /// Matches the event name against the enum member name "Calving", ignoring case.
        /// </summary>
        private List<DateTime> CalvingTimes() => CowEvents.Where(e => string.Equals(e.Name, nameof(CowEvent.Calving), StringComparison.OrdinalIgnoreCase)).Select(e => e.Date).ToList();

        public CowEventsViewModel()
        {
        }

        [SuppressMessage("ReSharper", "ObjectCreationAsStatement")]
        public CowEventsViewModel(AnimalModel CowToShow)
        {
            // The command is enabled only while IsRefreshing is false, which blocks overlapping
            // loads.
            IObservable<bool> getCanExecuteObservably()
            {
                return this.WhenAnyValue(x => x.IsRefreshing).StartWith(false).Select(x => !x);
            }

            this.CowToShow = CowToShow;

            this.RefreshEvents = ReactiveCommand.CreateFromTask(async () =>
            {
                // Requests the window from one year before today up to tomorrow, with both dates
                // formatted as yyyy-MM-dd, so the end bound lies past today.
                return await (await Locator.Current.GetService<IBradaRioApiServiceFactory>().GetInstance())
                    .GetAnimalEvents(this.CowToShow.Id, DateTime.Today.AddYears(-1).ToString("yyyy-MM-dd"), DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"))
                    .ConfigureAwait(false);

            }, getCanExecuteObservably());

            this.RefreshEvents.ThrownExceptions
                .Subscribe(exception =>
                {
                    this.Log().Warn(exception, "The cow's events could not be loaded");
                    // Clears the busy flag directly after a failure, in addition to the
                    // IsExecuting subscription below.
                    IsRefreshing = false;
                });

            this.RefreshEvents.IsExecuting
                .Subscribe(isExecuting => { this.IsRefreshing = isExecuting; });

            this.RefreshEvents.Subscribe(eventsPage =>
            {
                // Replaces the whole list instead of editing it, so anything observing Events,
                // including ResolveControlData, sees a new instance.
                this.Events = new ReactiveList<CowEventModel>(eventsPage.CowEvents);
            });

            // Update the list of events if the app goes to deep sleep
            UpdateEvents.Observe()
                .Subscribe(x => RefreshEvents.Execute().Subscribe(_ => { }, _ => { }));

            // The empty error handler stops Execute's error from surfacing as an unhandled
            // exception, because failures are already handled through ThrownExceptions.
            Device.BeginInvokeOnMainThread(() => RefreshEvents.Execute().Subscribe(_ => { }, _ => { }));
        }
    }

    // What the events control of a cow shows.
    public class CowEventsControlData
    {
        public List<CowEvent> SelectedEvents { get; } = new List<CowEvent>();

        public List<DateTime> CalvingTimes { get; set; }

        public List<CowEventModel> AnimalDetailList { get; set; }
    }

    // Signals that the shown events may be stale (the app came back from the background).
    public static class UpdateEvents
    {
        /// <summary>
        /// A single Subject shared by every subscriber. Publish reaches only those subscribed at
        /// that moment, and nothing is replayed to later subscribers.
        /// </summary>
        private static readonly System.Reactive.Subjects.Subject<Unit> Updates = new System.Reactive.Subjects.Subject<Unit>();

        public static IObservable<Unit> Observe() => Updates;

        public static void Publish() => Updates.OnNext(Unit.Default);
    }
}
