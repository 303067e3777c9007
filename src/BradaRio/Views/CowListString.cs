using System;
using BradaRio.Models;

namespace BradaRio.Views
{
    // Each row field shows its icon on the left and the AnimalListItemModel property of the same name on the right.
    public class CowListString
    {
        /// <summary>
        /// A single shared instance; the class holds no state.
        /// </summary>
        public static CowListString Instance { get; } = new CowListString();

        public class FieldDetails
        {
            public Func<AnimalListItemModel, string> SourceLeft { get; set; }
            public Func<AnimalListItemModel, string> SourceRight { get; set; }
            public string TextPathLeft { get; set; }
            public string TextPathRight { get; set; }
        }

        /// <summary>
        /// Only SourceLeft and TextPathRight are set. For example, DaysInMilking gives
        /// "BradaRio.Images.field_DaysInMilking.svg" and "DaysInMilking".
        /// </summary>
        public FieldDetails GetFieldDetails(AnimalListFieldType type) => new FieldDetails
        {
            SourceLeft = _ => $"BradaRio.Images.field_{type}.svg",
            TextPathRight = type.ToString()
        };
    }
}
