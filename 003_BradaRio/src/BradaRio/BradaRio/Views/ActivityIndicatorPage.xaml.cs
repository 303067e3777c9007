using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    public partial class ActivityIndicatorPage : ContentPage
    {
        public string Text { get; set; }

        public ActivityIndicatorPage()
        {
            InitializeComponent();

            BindingContext = this;
        }
    }
}
