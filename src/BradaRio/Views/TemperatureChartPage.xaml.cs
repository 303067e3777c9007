/*
 * Shows a temperature chart for one animal. The spinner is started, handlers for the LoadChart
 * command's results and errors are attached, and only then is the command executed. Either outcome
 * stops the spinner on the main thread, and an error also shows an alert saying the temperature
 * data could not be retrieved.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ReactiveUI;

using System.Runtime.CompilerServices;
using Acr.UserDialogs;
using BradaRio.Services;
using BradaRio.Models;
using BradaRio.ViewModels;
using System;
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

           
            var viewModel = new TemperatureChartViewModel(Animal);
            SpinnerControl.IsRunning = true;
            viewModel.LoadChart.Subscribe(models =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    SpinnerControl.IsRunning = false;
                });
            });
            // ThrownExceptions receives the command's failures, so the page stays up and shows an
            // alert instead.
            viewModel.LoadChart.ThrownExceptions.Subscribe(error =>
            {
				Device.BeginInvokeOnMainThread(() =>
				{
                    SpinnerControl.IsRunning = false;
				    var dialogService = Locator.Current.GetService<IUserDialogs>() ?? UserDialogs.Instance;
				    dialogService.Alert("Could not retrieve temperature data", "Error");
				});
            });

            BindingContext = viewModel;
            // Binding happens before execution, so the view model is already the page's context
            // when results arrive. The empty error handler keeps the Execute observable from
            // rethrowing.
            viewModel.LoadChart.Execute().Subscribe(_ => { }, _ => { });
        }
        #endregion
    }
}
