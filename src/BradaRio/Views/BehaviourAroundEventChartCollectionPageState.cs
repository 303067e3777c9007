/*
 * States of the behaviour-around-event chart page: entering parameters, or displaying charts.
 */
namespace BradaRio.Views
{
    public enum BehaviourAroundEventChartCollectionPageState
    {
        EnterParameter,
        Display
    }
}
