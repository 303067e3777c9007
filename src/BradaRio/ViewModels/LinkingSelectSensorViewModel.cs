/*
 * Lets a user search the linkable devices by typing a term, and keeps the result list, its count
 * and a title in step. Each change of SearchTerm is throttled, trimmed and deduplicated, then
 * waits until the search command can run before invoking it. The command resolves the API service
 * through Locator at each run and fetches one page of devices. Each success or failure replaces
 * SearchResults as a whole, TotalResults follows its count, and Title combines AnimalNr with that
 * count. Setting SearchTerm to empty at the end of the constructor starts the first search.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Xamarin.Forms;
using Akavache;
using Refit;
using ReactiveUI;
using ReactiveUI.Legacy;
using ReactiveUI.Fody.Helpers;
using Splat;
using BradaRio.Core.Interfaces;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Utilities;
using BradaRio.Translations;


namespace BradaRio.ViewModels
{
    public class LinkingSelectSensorViewModel : ReactiveObject
    {
        /// <summary>
        /// Milliseconds SearchTerm must stay unchanged before a search fires; typing "ab" then
        /// "abc" within 400 ms searches only "abc".
        /// </summary>
        int debounceTyping = 400;
        [ObservableAsProperty]
        public string Title { get; }
        [Reactive]
        public string Icon { get; set; }
        public int CowId { set; get; }
        [Reactive]
        public int? AnimalNr { get; set; }
        [Reactive]
        public string SearchTerm { get; set; }
        [Reactive]
        public bool IsRefreshing { get; set; }
        [Reactive]
        public int TotalResults { get; set; }
        [Reactive]
        public LinkableDeviceDto SelectedDevice { get; set; }
        [Reactive]
        public ReactiveList<BradaRio.Models.LinkableDeviceDto> SearchResults { get; set; }
        private readonly ReactiveCommand<string, BradaRio.Models.LinkableDevicesDto> searchCommand;
        public global::ReactiveUI.ReactiveCommand<string, global::BradaRio.Models.LinkableDevicesDto> SearchCommand { get; }

        public LinkingSelectSensorViewModel()
        {
            SearchResults = new ReactiveList<LinkableDeviceDto>();
            // The command can run only while IsRefreshing is false, and it passes 0 and 100 as the
            // paging arguments for every term.
            SearchCommand = searchCommand = ReactiveCommand.CreateFromTask<string, LinkableDevicesDto>(
                async term => await (await Locator.Current.GetService<IBradaRioApiServiceFactory>().GetInstance()).GetLinkableDevicesPage(term, 0, 100),
                this.WhenAnyValue(x => x.IsRefreshing).Select(refreshing => !refreshing));
            searchCommand.IsExecuting.Subscribe(executing => IsRefreshing = executing);
            // A null device array in the response gives an empty list, so TotalResults becomes 0
            // instead of the handler throwing.
            searchCommand.Subscribe(page => SearchResults = new ReactiveList<LinkableDeviceDto>(page.LinkableDevices ?? new LinkableDeviceDto[0]));
            // A failed search is logged and the results are cleared, so Title shows a count of 0
            // rather than a stale one.
            searchCommand.ThrownExceptions.Subscribe(ex =>
            {
                this.Log().Error(ex, "Unable to search the linkable devices");
                SearchResults = new ReactiveList<LinkableDeviceDto>();
            });
            // SearchResults is always replaced rather than mutated, so following the property
            // alone keeps TotalResults current.
            this.WhenAnyValue(x => x.SearchResults).Subscribe(results => TotalResults = results.Count);

            // Switch drops a term still waiting for CanExecute when a newer term arrives, so only
            // the latest pending term is searched.
            this.WhenAnyValue(x => x.SearchTerm)
                .Where(term => term != null)
                .Throttle(TimeSpan.FromMilliseconds(debounceTyping))
                .Select(term => term.Trim())
                .DistinctUntilChanged()
                .Select(term => searchCommand.CanExecute.Where(canExecute => canExecute).Take(1).Select(_ => term))
                .Switch()
                .InvokeCommand(this, x => x.SearchCommand);

            // AnimalNr 12 with 3 results gives "#12 (3)"; a null AnimalNr gives "# (3)".
            this.WhenAnyValue(x => x.AnimalNr, x => x.TotalResults, (animalNr, total) => $"#{animalNr} ({total})")
                .ToPropertyEx(this, x => x.Title);

            // Runs last so every subscription already exists; the empty string passes the null
            // filter and, after the throttle, searches with "".
            SearchTerm = string.Empty;
        }
    }
}
