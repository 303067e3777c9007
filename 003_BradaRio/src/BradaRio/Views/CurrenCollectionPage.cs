namespace BradaRio.Views
{
    public enum CurrenCollectionPage
    {
        CowDetails,
        CowEvents,
        ActivityChart,
        BehaviourChart,
        BehaviourByHourChart,
        TemperatureChart
    }
}
