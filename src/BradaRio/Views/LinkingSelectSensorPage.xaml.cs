/*
 * Binds the given view model, mirrors the hexadecimal keyboard's text into the search bar, and
 * opens the execute page on each device selection.
 */
using System;
using System.Reactive.Linq;
using BradaRio.ViewModels;

namespace BradaRio.Views
{
    // Second step of linking: the linkable sensors, searched by MAC address (typed on the hexadecimal keyboard).
    public partial class LinkingSelectSensorPage
    {
        public LinkingSelectSensorPage(LinkingSelectSensorViewModel viewModel)
        {
            BindingContext = viewModel;
            InitializeComponent();
            HexKeyboard.TextChanged += (sender, e) => SensorSearchBar.Text = HexKeyboard.GetEntry().Text;
            // The signal's value is unused: the device is read from the view model when it fires,
            // and a null device pushes nothing.
            LinkingSelectSensorVmDeviceDetail.SelectedObservable
                .Select(_ => viewModel.SelectedDevice)
                .Where(device => device != null)
                .Subscribe(device => Nav.Push(new LinkingExecutePage(new LinkingExecuteViewModel
                {
                    CowId = viewModel.CowId,
                    AnimalNr = viewModel.AnimalNr,
                    DeviceId = device.MacAddress,
                    Title = viewModel.Title
                })));
        }
    }
}
