/*
 * Lets the user find a cow to link, by hex search text or barcode scan, then opens sensor
 * selection for it. The animal detail element's signal pushes LinkingSelectSensorPage with the
 * selected cow's Id and AnimalNr, and the cow list is fetched again each time the page appears.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using BradaRio.Helpers;
using BradaRio.Utilities;
using BradaRio.ViewModels;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    public partial class LinkingSelectCowPage:IDisposable, IDisposedCallback
	{
        public event EventHandler Disposed;

		public LinkingSelectCowPage (LinkingSelectCowViewModel viewModel)
		{
            BindingContext = viewModel;
            InitializeComponent();

            LinkingSelectCowVmAnimalDetail.SelectedObservable
                .Select(_ => viewModel.SelectedCow)
                .Where(cow => cow != null)
                .Subscribe(cow => Nav.Push(new LinkingSelectSensorPage(new LinkingSelectSensorViewModel { CowId = cow.Id, AnimalNr = cow.AnimalNr })));

            CowSearchBar_Hex.TextChanged += CowSearchBar_OnTextChanged;
            CowList.ItemTapped += CowList_ItemTapped;
        }

        private void CowSearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Scrolls to the first item whose ToString contains the text, case-sensitively; an
            // empty or null text matches the first item, and no match leaves the list where it is.
            var match = CowList.ItemsSource?.Cast<object>().FirstOrDefault(x => x.ToString().Contains(e.NewTextValue ?? ""));
            if (match != null) CowList.ScrollTo(match, ScrollToPosition.Center, true);
        }

        private void CowList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            CowList.ScrollTo(e.Item, ScrollToPosition.Center, animate: true);
        }

        private async void ScanButton_Clicked(object sender, EventArgs e)
        {
            // Setting the scanned ear tag raises TextChanged, which scrolls the list to a matching
            // cow.
            CowSearchBar_Hex.Text = await BarcodeScanUtil.GetEarTagFromBarcodeAsync();
        }

        // Each time the page shows, the linkable cows are fetched again (a linked cow leaves the list).
        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((LinkingSelectCowViewModel)BindingContext).CowsFetchCommand.Execute().Subscribe(_ => { }, _ => { });
        }

        public void Dispose()
        {
            Disposed?.Invoke(this, EventArgs.Empty);
        }
    }
}
