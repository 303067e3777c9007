/*
 * Exposes the chart words as properties, each looking up the resource of its own name through one
 * shared ResourceManager at every read, so the text follows the current UI culture.
 */
using System.Resources;

namespace BradaRio.ChartModels
{
    // Strongly typed access to WordConstants.resx (English).
    public static class WordConstants
    {
        /// <summary>
        /// Resources are found by the class's full name in its own assembly. GetString returns null
        /// for a key the table lacks, so a missing word shows as null rather than throwing.
        /// </summary>
        public static ResourceManager ResourceManager { get; } = new ResourceManager(typeof(WordConstants).FullName, typeof(WordConstants).Assembly);

        /// <summary>
        /// nameof keeps each resource key equal to its property name, so renaming a property also
        /// changes the key it looks up.
        /// </summary>
        public static string Date => ResourceManager.GetString(nameof(Date));
        public static string Hours => ResourceManager.GetString(nameof(Hours));
        public static string NoData => ResourceManager.GetString(nameof(NoData));
        public static string YearsHistorie_NoData => ResourceManager.GetString(nameof(YearsHistorie_NoData));
        public static string Ruminating => ResourceManager.GetString(nameof(Ruminating));
        public static string Rumination => ResourceManager.GetString(nameof(Rumination));
        public static string Feeding => ResourceManager.GetString(nameof(Feeding));
        public static string Eating => ResourceManager.GetString(nameof(Eating));
        public static string NotActive => ResourceManager.GetString(nameof(NotActive));
        public static string NormalActive => ResourceManager.GetString(nameof(NormalActive));
        public static string HighActive => ResourceManager.GetString(nameof(HighActive));
        public static string FeedFactor => ResourceManager.GetString(nameof(FeedFactor));
        public static string GroupOfAnimals => ResourceManager.GetString(nameof(GroupOfAnimals));
        public static string AnimalTemperature => ResourceManager.GetString(nameof(AnimalTemperature));
        public static string GroupTemperature => ResourceManager.GetString(nameof(GroupTemperature));
        public static string Temperature => ResourceManager.GetString(nameof(Temperature));
    }
}
