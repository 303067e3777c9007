using System;
using System.Reactive;
using BradaRio.Models;
using BradaRio.Utilities;
using BradaRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    public partial class CowEventsPage : ContentPage
    {
        public CowEventsPage(AnimalModel animal)
        {
            InitializeComponent();

            AnimalEvents.IsAvailable().AsTask()
                .ContinueWith( task => { if( !task.Result ) { Action continuation = () => { Navigation.PopModalAsync(); BindingContext = null; }; Device.BeginInvokeOnMainThread( continuation ); } } );

            var viewModel = new CowEventsListViewModel(animal, App.Locator);
            viewModel.ResolveControlData().Subscribe(control =>
            {
                if (animal.IsCow)
                {
                    if(control != null)
                        control.SelectedEvents.Add(CowEventType.HEAT);
                }
                if (control != null)
                {
                    control.SelectedEvents.Clear();
                    control.CalvingTimes.AsFunc(__ => null, times => viewModel.SelectedSubgroup).Maybe(controlData => control.AnimalDetailList = controlData);
                }
                viewModel.CowEvents?.Do(events =>
                {
                    if (events != null && control != null)
                    {
                        control.SelectedEvents.AddRange(viewModel.SelectedEvents);
                    }
                });
                AnimalEvents.CowEventsListViewModel = viewModel;
                BindingContext = AnimalEvents;
            }, exception => AnimalEvents.CowEventsListViewModel = viewModel );

        }
    }
}
