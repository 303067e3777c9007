/*
 * Search screen for linked animals. Typing into SearchTerm feeds a pipeline that waits for at
 * least three characters and a 500 ms pause, trims the term, drops repeats, appends "*" and
 * invokes the search command. The command fetches one page from the API. Results replace
 * SearchResults and set TotalResults, and Title is recomputed from TotalResults. A failed search
 * is logged and clears both.
 */
using BradaRio.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Legacy;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Splat;
using BradaRio.Models;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
    public class DelinkingSelectCowViewModel : ReactiveObject
    {
        //this is the result of a search request
        private ReactiveList<LinkedAnimalModel> searchResults;

        //this is the ui triggered search command
        private readonly ReactiveCommand<string, LinkedAnimalsPageModel> search;

        [ObservableAsProperty]
        public string Title { get; }
        [Reactive]
        public string Icon { get; set; }
        [Reactive]
        public string SearchTerm { get; set; }
        [Reactive]
        public bool IsRefreshing { get; set; }
        [Reactive]
        public int TotalResults { get; set; }
        [Reactive]
        public LinkedAnimalModel SelectedAnimal { get; set; }
        public ReactiveList<LinkedAnimalModel> SearchResults { get => this.searchResults; set => this.RaiseAndSetIfChanged(ref this.searchResults, value); }
        public ReactiveCommand<string, LinkedAnimalsPageModel> SearchCommand => this.search;

        public DelinkingSelectCowViewModel()
        {
            this.searchResults = new ReactiveList<LinkedAnimalModel>();

            IObservable<bool> getCanExecuteObservably()
            {
                return this.WhenAnyValue(x => x.IsRefreshing)
                    .StartWith(false)
                    .Select(x => !x);
            }

            // Calls GetLinkedAnimalPage with the term and the fixed arguments 0 and 100, and
            // returns the page unchanged to subscribers.
            this.search = ReactiveCommand.CreateFromTask(async (string searchTerm) =>
            {
                return await (await Locator.Current.GetService<IBradaRioApiServiceFactory>().GetInstance())
                    .GetLinkedAnimalPage(searchTerm, 0, 100)
                    .ConfigureAwait(false);

            }, getCanExecuteObservably());

            // IsRefreshing feeds the can-execute stream, so the command is disabled while a search
            // runs. InvokeCommand does not run a disabled command, which means a term arriving
            // during a search is skipped.
            this.search.IsExecuting
                .Subscribe(isExecuting => this.IsRefreshing = isExecuting);                

            this.search.ThrownExceptions.Subscribe(WarnUser);

            this.search.Subscribe(cattleSearchResult =>
            {
                this.SearchResults = new ReactiveList<LinkedAnimalModel>(cattleSearchResult.LinkedAnimals);
                // Counts only the returned list, so the total never exceeds what a single call
                // returns.
                this.TotalResults = searchResults.Count;
            });

            // The length check runs before trimming. "  a" passes with length 3, is trimmed to "a"
            // and is sent as "a*". Because DistinctUntilChanged compares trimmed terms, adding a
            // trailing space to "cow" does not search again.
            this.WhenAnyValue(x => x.SearchTerm)
                .Where(term => term != null && term.Length >= 3)
                .Throttle(TimeSpan.FromMilliseconds(500))
                .Select(term => term.Trim())
                .DistinctUntilChanged()
                .Select(searchTerm => string.Concat(searchTerm, "*"))
                .InvokeCommand(this, x => x.search);

            // Title is an output property that follows TotalResults. With 12 results it reads as
            // the fresh_cows_list_title text followed by " (12)".
            this.WhenAnyValue(x => x.TotalResults)
                .Select(total => $"{Translations.AppResources.fresh_cows_list_title} ({total})")
                .ToPropertyEx(this,x => x.Title);
        }

        /// <summary>
        /// Resets results to an empty list and the count to 0, so the title shows "(0)" after a
        /// failure.
        /// </summary>
        private void WarnUser(Exception ex)
        {
            this.Log().Warn(ex, "Search of linked animals failed");
            this.SearchResults = new ReactiveList<LinkedAnimalModel>();
            this.TotalResults = 0;
        }
    }
}
