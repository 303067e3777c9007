/*
 * Confirms the farm bound to this page. It stores the farm as current, loads the user translations
 * and then the application translations, and builds a localization service from both. It then sets
 * the current group to the farm's first group and publishes true on the shared subject. Navigation
 * does not wait for these loads: it pops the modal, then either pushes CowSelectionPage or pops to
 * root.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using BradaRio.Resources;
using BradaRio.ViewModels;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using POCOs = BradaRio.POCOs;

namespace BradaRio.Views
{
    public partial class GroupSelectionPage : ContentPage
    {
        static GroupSelectionPage()
        {
            // Created once per application, so every subscriber hears each confirmation, whichever
            // page instance made it.
            GroupSelectionMade = new Subject<bool>();
        }

        public GroupSelectionViewModel ViewModel { get; set; }

        public static Subject<bool> GroupSelectionMade { get; set; }

        public GroupSelectionPage()
        {
            InitializeComponent();
        }

        private async void ConfirmGroupSelection( object sender, EventArgs e )
        {
            // A BindingContext that is not a FarmModel gives null, and that null is still stored
            // as the current farm.
            var farm = BindingContext as POCOs.FarmModel;

            AppContext.CurrentFarm = farm;

            var userResources = new UserResources( new POCOs.StorageProviderFactory(), new RealProvisioningService());
            // The application translations are requested only after the user translations arrive,
            // so the two loads run one after the other.
            userResources.GetLocalization().Subscribe( translations =>
            {
                new ApplicationResources( new POCOs.StorageProviderFactory(), new RealProvisioningService() ).GetLocalization().Subscribe( growlTranslations => 
                {
                    new RealLocalizationService( Locator.Current.GetService<UserDialogsWrapper>(), 
                                                 translations,
                                                 growlTranslations,
                                                 ErrorWins.Instance );
                    
                    if(farm == null)
                    {
                        AppContext.CurrentGroup = null;
                    }
                    else
                    {
                        // An empty group list gives null; for example, groups [A, B] give A.
                        AppContext.CurrentGroup = farm.Groups.IfThen( groups => groups.Count == 0, __ => null, groups => groups[ 0 ] );
                    }

                    // Not reached if either load reports an error.
                    GroupSelectionMade.OnNext( true );
                });
            } );

            if( Device.RuntimePlatform == Device.iOS )
                NavigationPage.SetBackButtonTitle( this, null );

            await Navigation.PopModalAsync();
            // An empty stack after the pop leaves no page to return to, so CowSelectionPage is
            // pushed instead.
            if( Navigation.NavigationStack.Count == 0 )
                await Navigation.PushAsync( new CowSelectionPage(), true );
            else
                await Navigation.PopToRootAsync( true );
        }
	}
}
