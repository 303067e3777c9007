/*
 * Fills an about screen. The header shows the logged-in user's name from App.Context. The company
 * and farm labels come from the authorization service's authenticated user, and the version label
 * comes from the about provider registered in Splat. The page then binds to a view model built on
 * the same authorization service.
 */
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Splat;

namespace BradaRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        #region Constructors

        public AboutPage(IAuthorizationService authorizationService)
        {
            InitializeComponent();

            var authenticatedUser = (User)App.Context.User;
            string username = authenticatedUser.Username;

            var authenticatedUserModel = authorizationService.AuthenticatedUser;
            var version = Locator.Current.GetService<IAboutProvider>().Version;
            LabelHeader.Text = String.Format("{0}", username);

            // The authenticated user must already have a selected company and a selected farm
            // before this page is built.
            LabelCompany.Text = authenticatedUserModel.SelectedCompany.CompanyName;
            LabelVersion.Text = String.Format("Version {0}", version);

            LabelFarm.Text = authenticatedUserModel.SelectedFarm.FarmName;
            BindingContext = ViewModel = new AboutPageViewModel(authorizationService);
        }

        #endregion

        public AboutPageViewModel ViewModel { get; }
	}
}
