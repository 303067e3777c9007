/*
 * Drives the app through its sign-in page against a local test server, with each test getting its
 * own AppHost, its own data folder and its own server process. Tests reach the page controls only
 * through OnMain and wait through WaitForPage and WaitUntil, since the app changes pages
 * asynchronously. The tests cover a refused password, a restart that keeps the session, and
 * switching the API address.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using BradaRio.Core.Interfaces;
using BradaRio.Views;
using Xunit;

namespace BradaRio.Tests.App
{
    /// <summary>
    /// Shares the serial "App" collection because the app's main loop, Application.Current and the
    /// Splat locator are process-wide.
    /// </summary>
    [Collection("App")]
    public class SignInTests
    {
        /// <summary>
        /// Only submits the form and returns at once; callers wait for the resulting page or error
        /// themselves.
        /// </summary>
        static void SignIn(AppHost host, string user, string password)
        {
            var page = host.WaitForPage<LoginPage>();
            host.OnMain(() =>
            {
                page.UsernameEntry.Text = user;
                page.PasswordEntry.Text = password;
                page.LoginButton.SendClicked();
            });
        }

        [Fact]
        public void StartShowsTheSignInPage()
        {
            using var host = new AppHost();
            var page = host.WaitForPage<LoginPage>();
            Assert.Equal("Sign in", host.OnMain(() => page.Title));
        }

        [Fact]
        public void SigningInReachesCompanySelection()
        {
            using var host = new AppHost();
            SignIn(host, "farmer", "secret");
            var page = host.WaitForPage<CompanySelectionPage>();
            // Sign-in counts as complete once the list holds the example data's two companies.
            host.WaitUntil(() => page.ViewModel.FilteredCompanies.Count == 2, "the companies");
        }

        [Fact]
        public void AWrongPasswordIsRefused()
        {
            using var host = new AppHost();
            SignIn(host, "farmer", "wrong");
            var page = host.WaitForPage<LoginPage>();
            host.WaitUntil(() => !string.IsNullOrEmpty(page.ErrorLabel.Text), "the error text");
            // Even after the error shows, the visible page must still be the sign-in page.
            Assert.IsType<LoginPage>(host.CurrentPage);
        }

        [Fact]
        public void ARestartComesBackSignedIn()
        {
            using var host = new AppHost();
            SignIn(host, "farmer", "secret");
            host.WaitForPage<CompanySelectionPage>();
            // Start runs again on the same DataDir, so the stored session must lead straight back
            // to company selection.
            host.Restart();
            host.WaitForPage<CompanySelectionPage>();
            Assert.Equal("farmer", host.Service<BradaRio.Services.IAuthenticationService>().CurrentUsername);
        }

        [Fact]
        public void TheKeyOfTheProtectedValuesStaysOutOfTheAppsCaches()
        {
            using var host = new AppHost();
            var kept = new BradaRio.Services.ProtectedCache().EncryptString("secret");
            Assert.Equal("secret", new BradaRio.Services.ProtectedCache().DecryptString(kept));
            // Decrypting with a second instance shows the key is found again each time, yet none
            // of the three Akavache caches holds any byte array.
            Assert.Empty(new[] { Akavache.BlobCache.LocalMachine, Akavache.BlobCache.UserAccount, Akavache.BlobCache.Secure }.SelectMany(c => c.GetAllObjects<byte[]>().Wait()));
        }

        [Fact]
        public void ChangeApiUrlChangesTheServerUsed()
        {
            using var host = new AppHost();
            // With start false only the second server runs, giving a valid but different address.
            using var other = new AppHost(start: false);
            var page = host.WaitForPage<LoginPage>();
            host.OnMain(() =>
            {
                page.ApiUrlEntry.Text = other.ApiUrl;
                page.ApiUrlButton.SendClicked();
            });
            host.WaitUntil(() => page.UrlWarningLabel.Text?.Contains(other.ApiUrl) == true, "the new address");
            Assert.Equal(other.ApiUrl, host.Service<IApiBaseUrlService>().GetApiBaseUrlAsync().Result);
            other.Dispose();
            SignIn(host, "farmer", "secret");
            // The stopped server is now the one in use, so signing in must fail with an error.
            host.WaitUntil(() => !string.IsNullOrEmpty(page.ErrorLabel.Text), "the error from the stopped server");
        }
    }
}
