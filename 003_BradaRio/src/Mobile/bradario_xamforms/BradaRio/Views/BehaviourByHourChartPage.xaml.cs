using BradaRio.Models;
using BradaRio.Services;
using Acr.UserDialogs;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BehaviourByHourChartPage : ContentPage
    {
        #region Constructors

        public BehaviourByHourChartPage(AnimalModel Animal)
        {
            InitializeComponent();

           
            BehaviourPageModel bModel = new BehaviourPageModel(Animal);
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
				    dialogService.Alert("Could not retrieve behaviour data", "Error");
				});
            };

            BindingContext = bModel;
        }
        #endregion
    }
}
