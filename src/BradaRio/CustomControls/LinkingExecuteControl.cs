/*
 * Exposes LinkingComplete as the results of LinkCowToSensor from whichever LinkingExecuteViewModel
 * is the binding context, switching to the new context's command each time the context changes.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using BradaRio.ViewModels;
using Xamarin.Forms;

namespace BradaRio.CustomControls
{
    // Fires when the LinkingExecuteViewModel in the binding context has linked the sensor.
    public class LinkingExecuteControl : ContentView
    {
        public IObservable<Unit> LinkingComplete { get; }

        public LinkingExecuteControl()
        {
            // A context of any other type maps to Never, so the stream falls silent rather than
            // completing. Switch drops results from a previous context.
            LinkingComplete = Observable.FromEventPattern(h => BindingContextChanged += h, h => BindingContextChanged -= h)
                .Select(_ => Unit.Default).StartWith(Unit.Default)
                .Select(_ => (IObservable<Unit>) (BindingContext as LinkingExecuteViewModel)?.LinkCowToSensor ?? Observable.Never<Unit>())
                .Switch();
        }
    }
}
