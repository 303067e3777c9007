/*
 * Adds per-animal event lines to the group event lines. Each calendar day with cow events gets one
 * brown vertical line. Its text counts the events and lists each one with the animal number. Group
 * events are then drawn through the base class.
 */
using System;
using BradaRio.ChartModels;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Annotations;
using OxyPlot.Series;
using BradaRio.Models;
using System.Collections.Generic;
using System.Linq;

namespace BradaRio.ChartModels;

public class BaseChartModelWithCowEvents: BaseChartModelWithGroupEvents
{
    // The number of the animal the chart shows.
    public int? AnimalNumber { get; set; }

    /// <summary>
    /// Clears all earlier lines first, so the call replaces rather than adds; either list may be
    /// null to skip that kind. Events are grouped by the date part of Date, so events at 08:00 and
    /// 17:00 on one day share one line at that midnight. Group events go through the base
    /// AddEvents, which does not clear again.
    /// </summary>
    public void AddEvents(List<CowEventModel> eventData = null, List<GroupEventModel> groupEventData = null)
    {
        ClearEvents();
        var cowGroupedByDay = eventData?.GroupBy(model => model.Date.Date);
        cowGroupedByDay?.ForEach(models =>
        {
            var text = $"{models.Count()} kuhspezifische Ereignisse";

            foreach (var model in models)
            {
                text += "\n    " + model.NameDescription + " (Tier Nr. " + AnimalNumber + ")";
            }

            var lineAnnotation = new LineAnnotation
            {
                StrokeThickness = 1,
                Color = OxyColor.FromArgb(0xff, 0xa5, 0x2a, 0x2a),
                Type = LineAnnotationType.Vertical,
                X = models.Key.ToOADate(),
                Text = text
            };
            PlotModel.Annotations.Add(lineAnnotation);
            EventAnnotations.Add(lineAnnotation);
        });
        AddEvents(groupEventData);
    }
}
