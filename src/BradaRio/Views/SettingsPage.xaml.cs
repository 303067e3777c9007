/*
 * A settings page bound to a view model that is built from the authorization service's
 * CurrentSecurity, read once when the page is constructed.
 */
using System.Reactive;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    public partial class SettingsPage : ContentPage
    {
        public SettingsPageViewModel ViewModel { get; set; }

        public SettingsPage( IAuthorizationService authorizationService )
        {
            InitializeComponent();

            ViewModel = new SettingsPageViewModel(authorizationService.CurrentSecurity);
            BindingContext = ViewModel;
        }
    }
}
