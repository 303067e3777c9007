/*
 * Singleton created on first access, which resolves IAuthorizationService from Splat's locator and
 * returns to the root page before opening the live page.
 */
using System.Linq;
using BradaRio.Pages;
using BradaRio.Services;
using Splat;

namespace BradaRio.Utilities
{
    public class SettingsPageFactory
    {
        private readonly IAuthorizationService _authorizationService;
        private static SettingsPageFactory _instance;
        
        public static SettingsPageFactory Current =>
            _instance == null ? _instance = new SettingsPageFactory(Locator.Current.GetService<IAuthorizationService>()) : _instance;

        private SettingsPageFactory(
            IAuthorizationService authorizationService)
        {
            _authorizationService = authorizationService;
        }
        
        /// <summary>
        /// Pops pages without animation until the first page of the stack is on top again; the loop
        /// pops at least once. LivePage.Default is then pushed only for a paid account.
        /// </summary>
        public async void ShowLiveView()
        {
            var pagestack = App.Current.MainPage.Navigation.NavigationStack;
            
            do
            {
                await App.Current.MainPage.Navigation.PopAsync(false);
            } while (App.Current.MainPage.Navigation.NavigationStack.Last() != pagestack[0]);
            
            if (_authorizationService.IsPaid)
            {
                await App.Current.MainPage.Navigation.PushAsync(LivePage.Default);
            }
        }
    }
}
