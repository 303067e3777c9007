using BradaRio.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Legacy;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using BradaRio.Core.Constants;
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

        public CowEventsViewModel()
        {
        }

        [SuppressMessage("ReSharper", "ObjectCreationAsStatement")]
        public CowEventsViewModel(AnimalModel CowToShow)
        {
            IObservable<bool> getCanExecuteObservably()
            {
                return this.WhenAnyValue(x => x.IsRefreshing).StartWith(false).Select(x => !x);
            }

            this.CowToShow = CowToShow;

            this.RefreshEvents = ReactiveCommand.CreateFromTask(async () =>
            {
                CowEventsPageModel result = await (await BradaRioService.GetService())
                    .GetEventsById(this.CowToShow.Id)
                    .ConfigureAwait(false);

                return result;

            }, getCanExecuteObservably());

            this.RefreshEvents.ThrownExceptions
                .Subscribe(exception =>
                {
                    IsRefreshing = false;
                });

            this.RefreshEvents.IsExecuting
                .Subscribe(isExecuting => { this.IsRefreshing = isExecuting; });

            this.RefreshEvents.Subscribe(eventsPage =>
            {
                this.Events = new ReactiveList<CowEventModel>(eventsPage.Events);
            });

            // Update the list of events if the app goes to deep sleep
            UpdateEvents.Observe()
                .Subscribe(x => RefreshEvents.Execute().Subscribe());

            Device.BeginInvokeOnMainThread(() => RefreshEvents.Execute().Subscribe());
        }
    }
}
