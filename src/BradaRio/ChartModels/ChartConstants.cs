/*
 * Holds the fixed sizes, fonts, page kinds and axis keys the charts share, the current UI language
 * code, and helpers that turn chart data into legend or axis text. GetDateTimeValueText averages
 * the values inside a time window, taken either from an OxyPlot line series or from a list of
 * DateTimeValue. GetFormattedLabelForDateRanges picks a date or a time label.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BradaRio.Models;
using OxyPlot.Series;

namespace BradaRio.ChartModels
{
    public static class PlotConstants
    {
        public const double LegendMargins = 4;
        public const double LegendTextFontSize = 11;
        public const double AxisTextBoxMargin = 4;
        public const int ElementsShownMax = 24;
        public const int ElementsShownMin = 4;
        public const double DaysShownMin = 1;
        public const double DaysShownMax = 14;
        public const double AverageFeedFactorDefaultMax = 24;
    }

    public static class FontConstants
    {
        public const string AxisFont = "Helvetica";
        public const double AxisFontSize = 11;
        public const double AxisLabelDistance = 6;
    }

    public enum AnalyticsPage
    {
        Behaviour,
        BehaviourPercentage,
        BehaviourByHour,
        BehaviourByHourPercentage,
        NutritionByDay,
        NutritionByHour,
        Temperature
    }

    public static class YAxisKeys
    {
        public const string ActivityAxis = "ActivityAxis";
        public const string HeatAxis = "HeatAxis";
    }

    public static class LanguageConfig
    {
        public const string EnglishLanguage = "en";
        public const string GermanLanguage = "de";
    }

    public class Translator
    {
        /// <summary>
        /// Read from the current UI culture at each access, so it follows a culture change, for
        /// example en or de.
        /// </summary>
        public string LanguageCode => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
    }

    public class LanguageManager
    {
        public static LanguageManager Current { get; } = new LanguageManager();

        public Translator Translator { get; } = new Translator();
    }

    public static class AxisDateTimeInfoHelper
    {
        public static string GetDateTimeValueText(string name, LineSeries series, DateTime from, DateTime to, string unit)
        {
            var values = series.Points.Where(p => p.X >= OxyPlot.Axes.DateTimeAxis.ToDouble(from) && p.X <= OxyPlot.Axes.DateTimeAxis.ToDouble(to)).Select(p => p.Y).ToList();
            return values.Count == 0 ? $"{name}: -" : $"{name}: ⌀{values.Average():0.0} {unit}";
        }

        public static string GetDateTimeValueText(string name, List<DateTimeValue> data, DateTime from, DateTime to, bool fahrenheit)
        {
            // Entries without a value are skipped rather than counted as zero, so gaps don't pull
            // the average down.
            var values = data.Where(d => d.Value.HasValue && d.Time >= from && d.Time <= to).Select(d => d.Value.Value).ToList();
            if (values.Count == 0)
                return $"{name}: -";
            var average = values.Average();
            // The values are averaged in Celsius and converted only for display. For example an
            // average of 38.5 becomes 38.5 * 9 / 5 + 32 = 101.3 °F.
            return fahrenheit ? $"{name}: ⌀{average * 9 / 5 + 32:0.0} °F" : $"{name}: ⌀{average:0.0} °C";
        }

        public static string GetFormattedLabelForDateRanges(DateTime dateTime)
        {
            // A value exactly at midnight labels the day, as 03.05., and any other time labels the
            // hour, as 14:30.
            return dateTime.TimeOfDay == TimeSpan.Zero ? dateTime.ToString("dd.MM.") : dateTime.ToString("HH:mm");
        }
    }
}
