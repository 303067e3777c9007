using System;
using BradaRio.Services;
using BradaRio.ViewModels;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using BradaRio.Utilities;
using System.Reactive.Linq;
using ReactiveUI;

namespace BradaRio.Views
{
    /// <summary>
    /// This holds all the main modules
    /// </summary>
    public partial class MasterDetailHomePage : MasterDetailPage, IDisposable
    {
        private bool disposedValue = false;

        /// <summary>
        /// Constructor for this page
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MasterDetailHomePage(IAuthorizationService authorizationService)
        {
            InitializeComponent();

            // The menu and the module pages each take their part of this one view model.
            var viewmodel = new MasterDetailHomePageViewModel(authorizationService);

            Master = new MenuPage(authorizationService) { ViewModel = viewmodel.Menu };
            Detail = new NavigationPage(new ModuleCollectionCarouselPage(authorizationService.CurrentSecurity) { ViewModel = viewmodel.Modules });

            // Each activation of the view model closes the menu, on the main thread.
            viewmodel.WhenAnyObservable(x => x.Activator.Activated)
                      .Subscribe(_ => Device.BeginInvokeOnMainThread(() => IsPresented = false));

            BindingContext = viewmodel;
        }

        /// <summary>
        /// Clear the navigation page in the DetailPage
        /// </summary>
        /// <param name="pagesToRemoveCount"> Number of pages to remove </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemovePagesFromNavigationStack(int pagesToRemoveCount)
        {
            // A count of zero or less does nothing. The pops are started without being awaited.
            if (pagesToRemoveCount > 0)
            {
                for (int i = 0; i < pagesToRemoveCount; i++)
                {
                    Detail.Navigation.PopAsync();
                }
            }
        }

        // This code added to correctly implement the disposable pattern.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // Requires BindingContext to still be the MasterDetailHomePageViewModel, and
                // Detail's root to be a ModuleCollectionCarouselPage; otherwise the casts throw.
                if (disposing)
                {
                    ((MasterDetailHomePageViewModel) BindingContext).Dispose();
                    ((ModuleCollectionCarouselPage) ((Detail as NavigationPage)?.RootPage ?? Detail)).Dispose();
                }
                // The flag is set even when disposing is false, so later calls do nothing.
                disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
        }

    }
}
