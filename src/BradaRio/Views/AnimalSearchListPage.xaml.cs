/*
 * Shows a view model's animal lists and turns the page's events into calls on that view model's
 * reactive commands. The constructor binds the view model and builds the XAML. It then hooks up
 * list taps and scrolling on added items. It also sets up the group filter command, fed by the
 * group search bar's text, and the chart command, whose alert buttons each navigate to a
 * behaviour-around-event chart page. Row views pick up the chart command when their binding
 * context changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using BradaRio.Enums;
using BradaRio.Extensions;
using BradaRio.ViewModels;
using DynamicData.Binding;
using ReactiveUI;
using Splat;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnimalSearchListPage : IEnableLogger
	{

      
        public BaseAnimalListViewModel ViewModel { set; get; }

        public ReactiveCommand<Unit, Unit> AnimalGroupFilterCommand { set; get; }

        public ReactiveCommand<AlertButton, AlertButton> NavigateToChartCommand { set; get; }

        // The orders of the carousel's lists (OrderColumn), by their descriptions: the order picker's index is the column.
        public static IList<string> OrderColumns { get; } =
            Enum.GetValues(typeof(OrderColumn)).Cast<OrderColumn>().Select(c => c.GetAttribute<DescriptionAttribute>()?.Description ?? c.ToString()).ToList();
       
        public AnimalSearchListPage(BaseAnimalListViewModel viewModel)
        {
           
            ViewModel = viewModel;
            BindingContext = ViewModel;

            // Named elements such as AnimalsList and SearchBar_Group are only assigned inside
            // InitializeComponent, so every use of them must come after it.
            InitializeComponent();
            AnimalsList.ItemTapped += AnimalsList_ItemTapped;

            // Additions to either list scroll the first added item into view.
            ViewModel.AvailableAnimals.CollectionChanged += (s, args) => ScrollToNewItem(args);
            ViewModel.SelectedAnimals.CollectionChanged += (s, args) => ScrollToNewItem(args);


            AnimalGroupFilterCommand =
                ViewModel.InitialiseAndExecuteAnimalGroupFilterCommand(SearchBar_Group.WhenValueChanged(b => b.Text));
            AnimalGroupFilterCommand
                .Subscribe(_ => { Trace.WriteLine("This is a breakpoint"); });
            // Subscribing to ThrownExceptions keeps command failures here; without a subscriber
            // ReactiveUI passes them to its default exception handler.
            AnimalGroupFilterCommand
                .ThrownExceptions
                .Subscribe(exception => { Trace.WriteLine("exception" + exception); });


            NavigateToChartCommand = ViewModel.InitialiseAndExecuteNavigateToChartCommand();

            // Each alert button maps to a navigation observable whose event name and title are
            // both the alert type's name; Switch follows only the latest one, so a newer alert
            // supersedes a navigation still pending.
            NavigateToChartCommand
                .Select(b => Nav.NavigateTo<BaseBehaviourAroundEventChartPage, BehaviourAroundEventViewModel>(new { eventName = b.CurrentAlertType.ToString(), title = b.CurrentAlertType.ToString(), icon = "chart" }))
                .Switch()
                .Subscribe(_ => { Trace.WriteLine("This is a breakpoint"); });
            NavigateToChartCommand
                .ThrownExceptions
                .Subscribe(exception => { Trace.WriteLine("exception" + exception); });
        }

        private void ScrollToNewItem(NotifyCollectionChangedEventArgs args)
        {
            // NewItems is null for removals and resets; for a batch add only the first new item is
            // scrolled to.
            if (args.NewItems != null && args.NewItems.Count > 0)
                AnimalsList.ScrollTo(args.NewItems[0], Xamarin.Forms.ScrollToPosition.MakeVisible, true);
        }

        /// <summary>
        /// Both the search action and every text change run the same search, so results follow
        /// typing.
        /// </summary>
        private void SearchBar_OnSearch(object sender, EventArgs e)
        {
            SearchBar.Search();
        }

        private void SearchBar_OnTextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            SearchBar.Search();
        }

        private void AnimalsList_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            AnimalsList.ScrollTo(e.Item, Xamarin.Forms.ScrollToPosition.Center, true);
            // Only AnimalModel items reach the selection command; its errors are logged through
            // Splat rather than thrown.
            if (e.Item is Models.AnimalModel animal)
                ViewModel.AnimalSelectionCommand.Execute(animal).Subscribe(_ => { }, ex => this.Log().Error(ex));
        }

        // Each row's alert button opens the behaviour around its alert's event.
        private void AnimalListItemView_OnBindingContextChanged(object sender, EventArgs e)
        {
            ((AnimalListItemView) sender).Command = NavigateToChartCommand;
        }

        // A row's context actions open the cow on its behaviour or activity tab.
        private void NavigateToBehaviourChart_OnClicked(object sender, EventArgs e)
        {
            // The menu item's binding context is the row's animal; other contexts are ignored.
            if (((Xamarin.Forms.MenuItem) sender).BindingContext is Models.AnimalModel animal)
                ViewModel.NavigateToBehaviourChart.Execute(animal).Subscribe(_ => { }, ex => this.Log().Error(ex));
        }

        private void NavigateToActivityChart_OnClicked(object sender, EventArgs e)
        {
            if (((Xamarin.Forms.MenuItem) sender).BindingContext is Models.AnimalModel animal)
                ViewModel.NavigateToActivityChart.Execute(animal).Subscribe(_ => { }, ex => this.Log().Error(ex));
        }
    }
}
