using System;
using System.Linq;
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

            LinkingSelectCowVmAnimalDetail.SelectedObservable.Subscribe(_ => Nav.Navigate<LinkingExecuteViewModel>());

            CowSearchBar_Hex.TextChanged += CowSearchBar_OnTextChanged;
            CowList.ItemTapped += CowList_ItemTapped;
        }

        private void CowSearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var match = CowList.ItemsSource?.Cast<object>().FirstOrDefault(x => x.ToString().Contains(e.NewTextValue ?? ""));
            if (match != null) CowList.ScrollTo(match, ScrollToPosition.Center, true);
        }

        private void CowList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            CowList.ScrollTo(e.Item, ScrollToPosition.Center, animate: true);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        public void Dispose()
        {
            Disposed?.Invoke(this, EventArgs.Empty);
        }
    }
}
