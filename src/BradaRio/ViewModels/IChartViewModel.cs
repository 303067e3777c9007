/*
 * Declares chart view models holding a chart model and a fetch command; the generic form retypes
 * FetchChart as a ReactiveCommand yielding T and adds LoadChart.
 */
using System.Reactive;
using System.Windows.Input;
using BradaRio.ChartModels;
using ReactiveUI;

namespace BradaRio.ViewModels
{
    public partial interface IChartViewModel
    {
        BaseChartModel ChartModel { get; }

        ICommand FetchChart { get; }
    }

    public partial interface IChartViewModel<T> : IChartViewModel
    {
        new ReactiveCommand<Unit, T> FetchChart { get; }
        ReactiveCommand<Unit, T> LoadChart { get; }
    }
}
