/*
 * Lists companies to choose from; the page makes its own list view model, used both as binding
 * context and as ViewModel, and hands each selection to it.
 */
using System;
using BradaRio.Models;
using BradaRio.ViewModels;
using Xamarin.Forms;

namespace BradaRio.Views
{
    // The company selection: a tapped company is selected through the view model.
    public partial class CompanySelectionPage : ContentPage
    {
        public CompanySelectionPage()
        {
            InitializeComponent();
            BindingContext = ViewModel = new CompanySelectionListViewModel();
        }

        public CompanySelectionListViewModel ViewModel { get; }

        private void OnCompanySelected(object sender, SelectedItemChangedEventArgs e)
        {
            // In ReactiveUI, Execute returns a cold observable, so without Subscribe the command
            // would not run; a cleared selection (null) or an item of another type is ignored.
            if (e.SelectedItem is CompanyModel company) ViewModel.CompanySelectionCommand.Execute(company).Subscribe();
        }
    }
}
