/*
 * Records a named event with any number of string key-value fields.
 */
namespace BradaRio.Services
{
    public interface IAnalyticsService
    {
        void Track(string name, params (string key, string value)[] fields);
    }
}
