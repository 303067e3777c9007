/*
 * Lists groups, and when one is tapped, asks the view model to load that group's nutrition data.
 */
using System;
using System.Reactive;
using BradaRio.Models;
using BradaRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    public partial class GroupNutritionListPage : ContentPage
    {
        public GroupNutritionListViewModel ViewModel { get => BindingContext as GroupNutritionListViewModel; set => BindingContext = value; }

        public GroupNutritionListPage()
        {
            InitializeComponent();

            // Keeps any GroupNutritionListViewModel already in BindingContext after
            // InitializeComponent and creates one only when there is none.
            ViewModel = ViewModel ?? new GroupNutritionListViewModel();

            GroupNutritionList.ItemTapped += GroupNutritionList_ItemTapped;
        }
        private void GroupNutritionList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (GroupNutritionList.SelectedItem == null)
                return;

            // A selected item that is not a GroupModel becomes null and is still passed on.
            var group = GroupNutritionList.SelectedItem as GroupModel;

            if(ViewModel != null)
            {
                // Results and errors are both discarded; the subscription only starts the load.
                ViewModel.GetGroupNutritionData(group).Subscribe( __ => { }, exception => { } );
            }
        }
    }
}
