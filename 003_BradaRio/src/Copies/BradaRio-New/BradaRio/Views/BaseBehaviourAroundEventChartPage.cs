using ReactiveUI;
using Xamarin.Forms;

namespace BradaRio.Views
{
    class BaseBehaviourAroundEventChartPage : ContentPage
    {
        public BaseBehaviourAroundEventChartPage(string eventName, string title, string icon = "chart")
        {
            Title = title;

        }
    }
}
