/*
 * Turns the button's Clicked events into an observable of Unit, attaching the handler only while
 * something subscribes.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Xamarin.Forms;

namespace BradaRio.CustomControls
{
    public class SelectionButton : Button
    {
        public IObservable<Unit> SelectedObservable { get; }

        public SelectionButton()
        {
            SelectedObservable = Observable.FromEventPattern(h => Clicked += h, h => Clicked -= h).Select(_ => Unit.Default);
        }
    }
}
