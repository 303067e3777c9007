/*
 * Lists parent devices from a view model supplied by the constructor. Taps on rows are passed back
 * to the view model, and the list is filtered by search text. The ViewModel setter stores the
 * model for the event handlers and also makes it the binding context. It must therefore be set
 * before any handler runs, because both handlers use _viewModel without a null check.
 */
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.ViewModels;
using System;
using System.Linq;
using System.Reactive.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceListPage : ContentPage
    {
        #region Fields

        /// <summary>
        /// Kept separately from BindingContext so the event handlers can call the view model's
        /// methods directly.
        /// </summary>
        private DeviceListViewModel _viewModel;
        #endregion

        public DeviceListViewModel ViewModel
        {
            set
            {
                _viewModel = value;
                BindingContext = value;
            }
        }
        #region Constructors

        public DeviceListPage (DeviceListViewModel viewModel, IAuthorizationService authorizationService)
        {
            InitializeComponent();
            ViewModel = viewModel;
        }

        #endregion

        #region EventHandlers

		/// <summary>
		/// A tapped item is treated as a parent device when it is one, otherwise as a plain device.
		/// Items of any other type are ignored. Clearing the selection lets the same row be tapped
		/// again.
		/// </summary>
		private void ParentDevicesList_ItemTapped(object sender, ItemTappedEventArgs e)
		{
            //Parent Devices
            var parentDevice = e.Item as ParentDeviceModel;

            if (parentDevice != null)
            {
                ((ListView)sender).SelectedItem = null; // clear selection (unselect)
                _viewModel.ParentDeviceSelected(parentDevice);
            }

            //Non parent devices
            var device = parentDevice == null ? e.Item as DeviceModel : null;

            if (device != null)
            {
                ((ListView)sender).SelectedItem = null; // clear selection (unselect)
                _viewModel.DeviceSelected(device);
            }

        }

        /// <summary>
        /// Matching is a case-insensitive substring test on Name, so "ab" matches "Stable AB1".
        /// Empty or whitespace text restores the full collection. The filtered source is a lazy
        /// query that re-runs whenever the list enumerates it.
        /// </summary>
        private void OnSearchTextChanged(object sender, TextChangedEventArgs args)
        {
            if (string.IsNullOrWhiteSpace (args.NewTextValue))
            {
                ParentDevicesList.ItemsSource = _viewModel.ParentDevices;
            }
            else
            {
                ParentDevicesList.ItemsSource = _viewModel
                    .ParentDevices
                    .Where (device => device.Name.ToLower().Contains(args.NewTextValue.ToLower()));
            }
        }

        #endregion
    }
}
