/*
 * Opens the barcode picker page and returns the data of the last newly recognised code, or null if
 * the page closes without a scan.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Evsanix.BarcodePicker.Unified;
using Evsanix.BarcodePicker.Unified.Abstractions;

namespace BradaRio.Utilities
{
    public static class BarcodeScanUtil
    {
        public static async Task<string> GetEarTagFromBarcodeAsync()
        {
            var tcs = new TaskCompletionSource<string>();
            
            var picker = EvsanixUtil.CreateBarcodePicker();
            picker.DidScan += session =>
            {
                var barcode = session.NewlyRecognizedCodes.LastOrDefault();
                if (barcode != null)
                {
                    // TrySetResult keeps the first scan; any later scan is ignored.
                    tcs.TrySetResult(barcode.Data);
                }
            };
            
            App.Log?.Debug("Show BarcodePickerPage");
            await App.BarcodePickerPage.OpenBarcodePickerPageAndCloseOnScan(picker).UserInterfaceDisappeared.ConfigureAwait(true);
            App.Log?.Debug("BarcodePickerPage was closed");
            // Once the page is gone, this sets null only if no scan has already completed the
            // task.
            tcs.TrySetResult(null);
            
            return await tcs.Task.ConfigureAwait(true);
        }
    }
}
