/*
 * Which four animal fields the cow list rows show, and whether alert indicators appear; static, so
 * one choice holds for every list, with these defaults until set.
 */
namespace BradaRio.Views
{
    public static class CowListViewSettings
    {
        public static AnimalListFieldType FirstListField { get; set; } = AnimalListFieldType.FertilityState;
        public static AnimalListFieldType SecondListField { get; set; } = AnimalListFieldType.DaysInMilking;
        public static AnimalListFieldType ThirdListField { get; set; } = AnimalListFieldType.LactationNumber;
        public static AnimalListFieldType FourthListField { get; set; } = AnimalListFieldType.Age;
        public static bool ShowAlertIndicators { get; set; } = true;
    }
}
