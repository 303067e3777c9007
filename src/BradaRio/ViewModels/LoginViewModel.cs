/*
 * Backs the sign-in screen. Login is enabled only while Username has non-whitespace text and
 * Password is non-empty; it trims the username and stores the string returned by the
 * authentication service in Error. Both services come from the constructor arguments or, when
 * those are null, from Locator. The API base URL can be changed through ChangeApiUrl. At
 * construction and after each change, the stored URL is read back and UrlWarning is set unless
 * that URL is an absolute https address.
 */
using System;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;
using Plugin.Connectivity.Abstractions;
using Splat;
using Akavache;
using BradaRio.Core.Interfaces;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Utilities;


namespace BradaRio.ViewModels
{
    public sealed class LoginViewModel : ReactiveObject
    {
        private string _urlWarning;
        static LoginViewModel designInstance;
        private IApiBaseUrlService _baseApiService;
        private readonly ReactiveCommand<Unit, Unit> loadPreviousCredentials;
        private readonly ReactiveCommand<Unit, Unit> login;
        private readonly ReactiveCommand<string, Unit> changeApiUrl;
        public static BradaRio.ViewModels.LoginViewModel DesignInstance { get => designInstance; set => designInstance = value; }
        [Reactive]
        public string Title { get; set; }
        [Reactive]
        public string Username { get; set; }
        [Reactive]
        public string Password { get; set; }
        [Reactive]
        public string Error { get; set; }
        public bool ShowUrlWarning => !string.IsNullOrEmpty(UrlWarning);
        /// <summary>
        /// The explicit notification for ShowUrlWarning is needed because that computed property
        /// has no setter of its own to raise a change.
        /// </summary>
        public string UrlWarning { get => _urlWarning; set { this.RaiseAndSetIfChanged(ref _urlWarning, value); this.RaisePropertyChanged(nameof(ShowUrlWarning)); } }
        public ReactiveCommand<Unit, Unit> LoadPreviousCredentials { get; }
        public ReactiveCommand<Unit, Unit> Login { get; }
        public ReactiveCommand<string, Unit> ChangeApiUrl { get; }

        public LoginViewModel(IAuthenticationService authenticationService = null, IApiBaseUrlService apiBaseUrlService = null)
        {
            var authService = authenticationService ?? Locator.Current.GetService<IAuthenticationService>();
            _baseApiService = apiBaseUrlService ?? Locator.Current.GetService<IApiBaseUrlService>();
            Title = "Sign in";

            // Only the username is checked for whitespace, so a password made only of spaces still
            // enables Login.
            var canLogin = this.WhenAnyValue(x => x.Username, x => x.Password, (user, pass) => !string.IsNullOrWhiteSpace(user) && !string.IsNullOrEmpty(pass));
            // Error is cleared first so that a repeated failure with the same message still raises
            // a change; the password is passed untrimmed.
            Login = login = ReactiveCommand.CreateFromTask(async () => { Error = null; Error = await authService.Login(Username.Trim(), Password); }, canLogin);
            // Copies the credentials held by the authentication service into the fields, which
            // also re-evaluates canLogin.
            LoadPreviousCredentials = loadPreviousCredentials = ReactiveCommand.Create(() =>
            {
                Username = authService.CurrentUsername;
                Password = authService.CurrentPassword;
            });
            // The URL is read back after saving, so the warning reflects what the service stores
            // and not the raw input.
            ChangeApiUrl = changeApiUrl = ReactiveCommand.CreateFromTask<string>(async url =>
            {
                await _baseApiService.SetApiBaseUrlAsync(url);
                WarnForUrl(await _baseApiService.GetApiBaseUrlAsync());
            });
            // Both commands' failures are logged as warnings, but only Login failures are also
            // shown in Error.
            Login.ThrownExceptions.Merge(ChangeApiUrl.ThrownExceptions).Subscribe(ex => this.Log().Warn(ex, ex.Message));
            Login.ThrownExceptions.Subscribe(ex => Error = ex.Message);
            // Skipped when no URL service is available; a failure while reading the URL shows its
            // message as the warning.
            _baseApiService?.GetApiBaseUrlAsync().ToObservable().Subscribe(WarnForUrl, ex => UrlWarning = ex.Message);
        }

        private void WarnForUrl(string url)
        {
            // An "https" address clears the warning; an "http" address, a relative path or a null
            // URL sets it, the last as "Not a secure server address: ".
            UrlWarning = Uri.TryCreate(url, UriKind.Absolute, out var uri) && uri.Scheme == Uri.UriSchemeHttps ? null : $"Not a secure server address: {url}";
        }
    }
}
