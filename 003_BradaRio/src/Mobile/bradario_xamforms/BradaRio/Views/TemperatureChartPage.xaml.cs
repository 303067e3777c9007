using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ReactiveUI;

using System.Runtime.CompilerServices;
using Acr.UserDialogs;
using BradaRio.Services;
using BradaRio.Models;
using Splat;


namespace BradaRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TemperatureChartPage : ContentPage
    {
        #region Constructors

        public TemperatureChartPage(AnimalModel Animal)
        {
            InitializeComponent();

           
            TemperaturePageModel bModel = new TemperaturePageModel(Animal);
            SpinnerControl.IsRunning = true;
            bModel.OnSuccess = (models) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    SpinnerControl.IsRunning = false;
                });
            };


            bModel.OnFailure = (error) =>
            {
				Device.BeginInvokeOnMainThread(() =>
				{
                    SpinnerControl.IsRunning = false;
				    var dialogService = Locator.Current.GetService<IUserDialogs>() ?? UserDialogs.Instance;
				    dialogService.Alert("Could not retrieve temperature data", "Error");
				});
            };

            BindingContext = bModel;
        }
        #endregion
    }
}
