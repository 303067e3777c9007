namespace BradaRio.ViewModels
{
    public partial interface IChartViewModel<T>
        : IChartViewModel
    {
    }

    public partial interface IChartViewModel
    {
    }
}
