/*
 * Confirmation page for linking a cow to a sensor: Agree runs LinkCowToSensor, Cancel goes back
 * one page, and completion goes back two pages.
 */
using System;
using System.Reactive;
using BradaRio.Helpers;
using BradaRio.ViewModels;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    public partial class LinkingExecutePage
	{
        public LinkingExecutePage(LinkingExecuteViewModel viewModel)
        {
            BindingContext = viewModel;
            InitializeComponent();

            LinkingExecuteControl.LinkingComplete.Subscribe(_ =>
            {
                Nav.GoBack();
                Nav.GoBack();
                // After a BLL scan a LinkingBomb message goes out; subscribers must use
                // ContentPage as sender type and nameof(LinkingBomb) as key.
                if (AppFlagsAndData.LastScanType == ScanType.BLL)
                    MessagingCenter.Send<ContentPage, LinkingBomb>(this, nameof(LinkingBomb), new LinkingBomb());
            });
        }

        private void BtnAgree_OnClicked(object sender, EventArgs e)
        {
            var viewModel = (LinkingExecuteViewModel) BindingContext;
            viewModel.LinkCowToSensor.Execute().Subscribe(_ => { }, _ => { }); // errors arrive through ThrownExceptions
        }

        private void BtnCancel_OnClicked(object sender, EventArgs e)
        {
            Nav.GoBack();
        }
    }
}
