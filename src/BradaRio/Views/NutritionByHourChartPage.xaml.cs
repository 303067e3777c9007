/*
 * Shows one group's hourly nutrition charts: the view model is bound at once, and its chart data
 * is built when the nutrition data arrives.
 */
using System;
using BradaRio.Models;
using BradaRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    public partial class NutritionByHourChartPage : ContentPage
    {
        public NutritionByHourChartPage(GroupModel Group)
        {
            InitializeComponent();

            var viewModel = new NutritionByHourChartViewModel(Group);
            // GetChartDataByHour runs for each page of data the observable emits.
            viewModel.GetGroupNutritionChartsData().Subscribe(nutritionPage => { viewModel.GetChartDataByHour(nutritionPage); }, exception => { /* ignored */ });

            BindingContext = viewModel;
        }
    }
}
