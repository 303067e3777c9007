/*
 * Lets the user find a cow to delink by typing, by the hex keyboard or by barcode scan, then opens
 * the delink confirmation. The page is its own highlight selector, stored as a resource so the
 * highlighting converter reads the current search text. The animal detail element's signal pushes
 * DelinkingExecutePage for the selected animal; Dispose releases the hex keyboard before raising
 * Disposed.
 */
using System;
using System.Diagnostics;
using System.Reactive.Linq;
using BradaRio.Helpers;
using BradaRio.Utilities;
using BradaRio.ViewModels;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    public partial class DelinkingSelectCowPage : IDisposable, IDisposedCallback, StringToHighlightedFormattedTextConverter.IProvidesHighlightSelector
    {
        public event EventHandler Disposed;

        /// <summary>
        /// Returns a delegate, so each call reads the entry's text at that moment.
        /// </summary>
        public Func<string> HighlightSelector => () => CowSearchEntry.Text;

        public DelinkingSelectCowPage(DelinkingSelectCowViewModel viewModel)
        {
            BindingContext = viewModel;
            // Must precede InitializeComponent, since XAML resource lookups happen while it loads.
            Resources["HighlightSelector"] = this;
            InitializeComponent();
            CowSearchEntry.Focused += CowSearchEntry_Focused;
            HexKeyboard.TextChanged += HexKeyboard_OnTextChanged;
            CowList.ItemTapped += CowList_ItemTapped;
            // SelectedAnimal is read when the signal fires; a null selection pushes nothing.
            DelinkingSelectCowVmAnimalDetail. SelectedObservable
                .Select(_ => viewModel.SelectedAnimal)
                .Where(animal => animal != null)
                .Subscribe(animal => Nav.Push(new DelinkingExecutePage(new DelinkingExecuteViewModel { CowId = (int)animal.Id })));
        }

        #region Events

        private void CowSearchEntry_Focused(object sender, FocusEventArgs e)
        {
            HexKeyboard.StopScanner();
        }

        private void HexKeyboard_OnTextChanged(object sender, EventArgs e)
        {
            var entry = HexKeyboard.GetEntry();
            // When the keyboard types into another entry its text is mirrored here; when it
            // targets the search entry the text is already there.
            if (entry != CowSearchEntry)
            {
                CowSearchEntry.Text = entry.Text;
            }
        }

        private void CowList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            CowList.ScrollTo(e.Item, ScrollToPosition.Center, animate: true);
        }

        #endregion

        #region Overrides

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }

        private async void ScanButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                CowSearchEntry.Focus();
                CowSearchEntry.Text = await BarcodeScanUtil.GetEarTagFromBarcodeAsync();
            }
            catch (Exception exception)
            {
                Debug.Write(exception);
            }
        }
        #endregion

        #region IDispose

        public void Dispose()
        {
            HexKeyboard.Dispose();
            Disposed?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
