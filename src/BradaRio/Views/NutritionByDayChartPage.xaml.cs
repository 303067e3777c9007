/*
 * Shows one group's daily nutrition charts: the view model is bound at once, and its chart data is
 * built when the nutrition data arrives.
 */
using System;
using BradaRio.Models;
using BradaRio.Utilities;
using BradaRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    public partial class NutritionByDayChartPage : ContentPage
    {
        public NutritionByDayChartPage(GroupModel Group)
        {
            InitializeComponent();

            var viewModel = new NutritionByDayChartViewModel(Group);
            // GetChartDataByDay runs for each page of data the observable emits.
            viewModel.GetGroupNutritionChartsData().Subscribe(nutritionPage => { viewModel.GetChartDataByDay(nutritionPage); }, exception => { /* ignored */ });

            BindingContext = viewModel;
        }
    }
}
