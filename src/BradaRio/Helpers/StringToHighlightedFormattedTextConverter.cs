/*
 * Binding converter that turns text into a FormattedString with every case-insensitive occurrence
 * of a search term in bold. The term comes from the converter parameter, either as a string or
 * from an object implementing the nested interface. That object's selector is invoked on each
 * conversion.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BradaRio.Helpers;

public class StringToHighlightedFormattedTextConverter : IValueConverter
{
    public interface IProvidesHighlightSelector
    {
        Func<string> HighlightSelector { get; }
    }

    // The parameter gives the part to highlight: a string or an IProvidesHighlightSelector.
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var text = value?.ToString() ?? string.Empty;
        var highlight = parameter is IProvidesHighlightSelector provider ? provider.HighlightSelector?.Invoke() : parameter as string;
        var formatted = new FormattedString();
        var start = 0;
        // Each pass emits the plain text before the match, then the match in its original casing,
        // and resumes after it, so matches never overlap. For example, "Kuh 12 kuh" with "KUH"
        // gives "", bold "Kuh", " 12 ", bold "kuh" and "". A null or empty term starts at -1 and
        // skips the loop.
        for (var index = string.IsNullOrEmpty(highlight) ? -1 : text.IndexOf(highlight, StringComparison.OrdinalIgnoreCase);
             index >= 0;
             index = text.IndexOf(highlight, start, StringComparison.OrdinalIgnoreCase))
        {
            formatted.Spans.Add(new Span { Text = text.Substring(start, index - start) });
            formatted.Spans.Add(new Span { Text = text.Substring(index, highlight.Length), FontAttributes = FontAttributes.Bold });
            start = index + highlight.Length;
        }
        formatted.Spans.Add(new Span { Text = text.Substring(start) });
        return formatted;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value?.ToString();
    }
}
