using System;
using Xamarin.Forms;

namespace BradaRio.Helpers;

public class StringToHighlightedFormattedTextConverter : IValueConverter
{
    public interface IProvidesHighlightSelector
    {
        Func<string> HighlightSelector { get; }
    }
}
