/*
 * Specializes the shared animal list for fresh cows. It filters animals whose DaysInLactation lies
 * within configured bounds. The lambda reads Configurator each time it runs, so later
 * configuration changes affect later evaluations. If either configured days-in-milk limit is zero,
 * it reloads farm parameters and, once that task ends, schedules UpdateList on the main thread.
 * Meanwhile it substitutes a fallback lower bound.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.Legacy;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Linq;
using BradaRio.Views;
using BradaRio.Models;
using Xamarin.Forms;
using ConfiguratorService = BradaRio.Services.ConfiguratorService;
using BradaRio.Services;
using BradaRio.Utilities;
using Akavache;
using System.Reactive.Concurrency;

namespace BradaRio.ViewModels
{
    public class FreshCowListViewModel : BaseGenericAnimalListViewModel
    {
        private string WEBSERVICE_RESULT_SUCCESS;
        private string WEBSERVICE_RESULT_FAIL;

        [Reactive]
        public override string Title { get; set; }

        [Reactive]
        public override string Icon { get; set; }

        public FreshCowListViewModel(ModuleCollectionCarouselViewModel parentViewModel)
            : base(parentViewModel, a => a.DaysInLactation >= Configurator.FreshCowsDilDefault && a.DaysInLactation <= Configurator.FreshCowsMaxDaysInMilk)
        {
            Title = BradaRio.Translations.AppResources.fresh_cows_list_title;
            /**
             * If any of the values come back as zero then fetch the software configuration values again
             */
            if (Configurator.FreshCowsMinDaysInMilk == 0 || Configurator.FreshCowsMaxDaysInMilk == 0)
            {
                /*
                 * Fetch the lastest software configurator values
                 */
                ConfiguratorService.GetFarmParameters().ContinueWith(_ => RxApp.MainThreadScheduler.Schedule(UpdateList));
                // Runs synchronously right after the fetch starts, replacing a null or -1 lower
                // bound with MIN_DIL_VALUE_IN_SW_CONFIG. ContinueWith without options runs even
                // when the fetch fails, so UpdateList is still scheduled.
                Configurator.FreshCowsDilDefault = Configurator.FreshCowsDilDefault ?? NumberExtensions.MIN_DIL_VALUE_IN_SW_CONFIG;
                Configurator.FreshCowsDilDefault = Configurator.FreshCowsDilDefault == -1 ? NumberExtensions.MIN_DIL_VALUE_IN_SW_CONFIG : Configurator.FreshCowsDilDefault;
            }
        }
    }
}
