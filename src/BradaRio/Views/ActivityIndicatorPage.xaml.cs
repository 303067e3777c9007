/*
 * The page binds to itself, so its XAML can show Text, which notifies bindings on each set.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    public partial class ActivityIndicatorPage : ContentPage
    {
        private string _text;

        public string Text { get => _text; set { _text = value; OnPropertyChanged(); } }

        public ActivityIndicatorPage()
        {
            InitializeComponent();

            BindingContext = this;
        }
    }
}
