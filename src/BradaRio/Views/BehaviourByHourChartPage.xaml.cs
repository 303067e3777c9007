/*
 * Shows a behaviour-by-hour chart for one animal. The constructor starts the spinner and
 * subscribes to LoadChart's results and errors before running the command. Both paths stop the
 * spinner on the main thread, and a failure also shows an alert.
 */
using BradaRio.Models;
using BradaRio.ViewModels;
using System;
using ReactiveUI;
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

           
            var viewModel = new BehaviourByHourChartViewModel(Animal);
            SpinnerControl.IsRunning = true;
            viewModel.LoadChart.Subscribe(models =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    SpinnerControl.IsRunning = false;
                });
            });
            // Command failures arrive here. Handling them keeps ReactiveUI from treating them as
            // unhandled.
            viewModel.LoadChart.ThrownExceptions.Subscribe(error =>
            {
				Device.BeginInvokeOnMainThread(() =>
				{
                    SpinnerControl.IsRunning = false;
				    // Falls back to the library's shared dialog instance when Splat has no
				    // IUserDialogs registered.
				    var dialogService = Locator.Current.GetService<IUserDialogs>() ?? UserDialogs.Instance;
				    dialogService.Alert("Could not retrieve behaviour data", "Error");
				});
            });

            BindingContext = viewModel;
            // The empty error handler keeps the Execute observable from rethrowing a failure. The
            // user learns of the failure only through the ThrownExceptions subscription above.
            viewModel.LoadChart.Execute().Subscribe(_ => { }, _ => { });
        }
        #endregion
    }
}
