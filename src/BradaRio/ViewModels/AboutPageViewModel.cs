/*
 * Exposes the about page's title, icon glyph and app version, plus three flags saying which app
 * modules are enabled. The flags mirror the authorization service's module status: the constructor
 * subscribes to it once and copies each module's IsEnabled whenever a non-null status arrives. The
 * open-link command asks the platform utilities to show a fixed website in the browser.
 */
using BradaRio.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Refit;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
    /// <summary>
    /// View model for the about page 1
    /// </summary>
    public class AboutPageViewModel : ReactiveObject
    {
        /// <summary>
        /// Title of this module
        /// </summary>
        [Reactive]
        public string Title { get; set; }

        /// <summary>
        /// Icon path of this module
        /// </summary>
        [Reactive]
        public string Icon { get; set; }

        /// <summary>
        /// Version number of this app
        /// </summary>
        [Reactive]
        public string VersionNo { get; set; }
        [Reactive]
        public bool IsFertilityEnabled { get; set; }
        [Reactive]
        public bool IsHealthEnabled { get; set; }
        [Reactive]
        public bool IsNutritionEnabled { get; set; }

        /// <summary>
        /// Command that will open the icons8 author url
        /// </summary>
        public ReactiveCommand<Unit, Unit> OpenIcons8LinkCommand { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AboutPageViewModel(IAuthorizationService authorizationService)
        {
            this.Title = "About";
            this.Icon = "\uf05a";
            // Read from this assembly's version; if the assembly name carries no version,
            // VersionNo stays null.
            this.VersionNo = typeof(AboutPageViewModel).Assembly.GetName().Version?.ToString();

            // WhenAnyValue emits the current status at once and then each change, so the flags
            // update live; while the status is null they keep their default false.
            authorizationService.WhenAnyValue(x => x.AppModuleEnableStatus)
                                .Where(x => x != null)
                                .Subscribe(x => 
                                {
                                    this.IsFertilityEnabled = x.Fertility.IsEnabled;
                                    this.IsHealthEnabled = x.HealthIndex.IsEnabled;
                                    this.IsNutritionEnabled = x.Nutrition.IsEnabled;
                                });

            // The platform service is resolved each time the command runs, not when the view model
            // is built.
            this.OpenIcons8LinkCommand = ReactiveCommand.Create(() => DependencyService.Resolve<Services.IPlatformUtilities>().OpenBrowser("https://icons8.com"));
        }

    }
}
