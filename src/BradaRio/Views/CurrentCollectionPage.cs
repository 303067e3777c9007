/*
 * Lists the pages a collection view can show, from animal details and events through charts to
 * nutrition.
 */
namespace BradaRio.Views
{
    public enum CurrentCollectionPage
    {
        CowDetails,
        CowEvents,
        ActivityChart,
        BehaviourChart,
        BehaviourByHourChart,
        TemperatureChart,
        Dashboard,
        CyclePrediction,
        NutritionT1D,
        NutritionT2D
    }
}
