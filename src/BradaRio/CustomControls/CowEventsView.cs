/*
 * A Xamarin.Forms view that builds its list in code, binding the list to its own ShownEvents and
 * each row's labels to that row's CowEventModel. IsAvailable waits until a view model with a
 * RefreshEvents command is set. It then reports once whether that command produced a result or
 * threw.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using BradaRio.Enums;
using BradaRio.Models;
using BradaRio.ViewModels;
using Xamarin.Forms;

namespace BradaRio.CustomControls
{
    // Shows the events of one cow; IsAvailable tells whether its view model could load them.
    public class CowEventsView : ContentView
    {
        /// <summary>
        /// Bindable, so a change raises the view's PropertyChanged, which IsAvailable listens to.
        /// </summary>
        public static readonly BindableProperty CowEventsListViewModelProperty =
            BindableProperty.Create(nameof(CowEventsListViewModel), typeof(CowEventsViewModel), typeof(CowEventsView));

        public CowEventsViewModel CowEventsListViewModel
        {
            get => (CowEventsViewModel) GetValue(CowEventsListViewModelProperty);
            set => SetValue(CowEventsListViewModelProperty, value);
        }

        public List<CowEvent> SelectedEvents { get; } = new List<CowEvent>();

        // The events the list shows: those of the page's event filter.
        public static readonly BindableProperty ShownEventsProperty =
            BindableProperty.Create(nameof(ShownEvents), typeof(List<BradaRio.Models.CowEventModel>), typeof(CowEventsView));

        public List<BradaRio.Models.CowEventModel> ShownEvents
        {
            get => (List<BradaRio.Models.CowEventModel>) GetValue(ShownEventsProperty);
            set => SetValue(ShownEventsProperty, value);
        }

        public CowEventsView()
        {
            var list = new ListView();
            // The binding's source is the view itself rather than its binding context, so rows
            // follow ShownEvents whatever the context is.
            list.SetBinding(ListView.ItemsSourceProperty, new Binding(nameof(ShownEvents), source: this));
            list.HasUnevenRows = true;
            list.ItemTemplate = new DataTemplate(() =>
            {
                // Each label binds against the row's own binding context, with an optional format
                // such as {0:d} for a short date.
                Label Field(string path, string format = null)
                {
                    var label = new Label();
                    label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: format));
                    return label;
                }

                // A row shows the event's date, name and result, then its remark and sire.
                var summary = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { Field(nameof(CowEventModel.Date), "{0:d}"), Field(nameof(CowEventModel.NameDescription)), Field(nameof(CowEventModel.ResultDescription)) } };
                return new ViewCell { View = new StackLayout { Children = { summary, Field(nameof(CowEventModel.Remark)), Field(nameof(CowEventModel.SireName)) } } };
            });
            Content = list;
        }

        public IObservable<bool> IsAvailable()
        {
            // StartWith counts a view model that is already set. Any property change of the view
            // re-reads the view model. The first Take(1) stops watching once a view model with a
            // command appears, so later replacements are ignored. The inner Take(1) ends after the
            // first outcome: true when RefreshEvents yields a value, false when its
            // ThrownExceptions reports one.
            return Observable.FromEventPattern<System.ComponentModel.PropertyChangedEventHandler, System.ComponentModel.PropertyChangedEventArgs>(h => PropertyChanged += h, h => PropertyChanged -= h)
                .Select(_ => CowEventsListViewModel).StartWith(CowEventsListViewModel)
                .Where(vm => vm?.RefreshEvents != null).Take(1)
                .SelectMany(vm => vm.RefreshEvents.Select(_ => true).Merge(vm.RefreshEvents.ThrownExceptions.Select(_ => false)).Take(1));
        }
    }
}
