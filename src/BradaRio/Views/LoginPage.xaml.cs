/*
 * Binds the given login view model, loads previous credentials whenever the page appears, and
 * raises OnLogin after a login run that leaves Error null.
 */
using System;
using System.Reactive.Linq;
using BradaRio.ViewModels;
using Xamarin.Forms;

namespace BradaRio.Views
{
    // The sign-in page: raises OnLogin when the user is signed in.
    public partial class LoginPage : ContentPage
    {
        public LoginPage(LoginViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = ViewModel = viewModel;
            viewModel.Login.Where(_ => viewModel.Error == null).Subscribe(_ => OnLogin?.Invoke(this, EventArgs.Empty));
            // Appearing fires on every showing, not just the first, so credentials are loaded each
            // time.
            Appearing += (s, e) => viewModel.LoadPreviousCredentials.Execute().Subscribe();
        }

        public LoginViewModel ViewModel { get; }

        public event EventHandler OnLogin;
    }
}
