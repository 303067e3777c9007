using System;
using BradaRio.ViewModels;
using OxyPlot.Xamarin.Forms;
using ReactiveUI;
using Xamarin.Forms;

namespace BradaRio.Views
{
    public class BaseBehaviourAroundEventChartPage : ContentPage
    {
        public BaseBehaviourAroundEventChartPage(string eventName, string title, string icon = "chart")
        {
            Title = title;
            Icon = icon;
            Content = new PlotView();
            // The path resolves against whatever view model is bound later.
            Content.SetBinding(PlotView.ModelProperty, "ChartModel.PlotModel");
        }

        // The chart of the event is fetched as soon as its view model is bound.
        protected override void OnBindingContextChanged()
        {
            // Base runs first so child views get the new context. Fetch errors are swallowed here.
            base.OnBindingContextChanged();
            (BindingContext as BehaviourAroundEventViewModel)?.FetchChart.Execute().Subscribe(_ => { }, _ => { });
        }
    }
}
