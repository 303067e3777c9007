namespace BradaRio.ViewModels
{
    using System.Reactive;
    using System.Windows.Input;

    using ReactiveUI;

    using BradaRio.ChartModels;
    using BradaRio.Models;

    public interface IChartViewModel<TModel>
        : IChartViewModel
        where TModel : IModel
    {
        new ReactiveCommand<Unit, TModel> FetchChart { get; }
    }

    public interface IChartViewModel
    {
        ICommand FetchChart { get; }

        BaseChartModel ChartModel { get; }
    }
}
