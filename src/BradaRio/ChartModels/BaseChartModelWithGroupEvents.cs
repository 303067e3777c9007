/*
 * Keeps the vertical event lines a chart adds in EventAnnotations, so they can be removed from the
 * PlotModel without touching other annotations such as the overlays.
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

public class BaseChartModelWithGroupEvents: BaseChartModel
{
    /// <summary>
    /// Every event line added here or in derived classes is recorded here; ClearEvents relies on
    /// this to remove them.
    /// </summary>
    protected readonly List<LineAnnotation> EventAnnotations = new List<LineAnnotation>();

    public void ClearEvents()
    {
        EventAnnotations.ForEach(annotation => PlotModel.Annotations.Remove(annotation));
        EventAnnotations.Clear();
    }

    /// <summary>
    /// Adds without clearing, so callers clear first to avoid duplicates; a null list adds nothing.
    /// Each day gets one green line at midnight, listing the count and every event. For example,
    /// two events on one day give "2 gruppenspezifische Ereignisse" followed by both names.
    /// </summary>
    public void AddEvents(List<GroupEventModel> groupEventData = null)
    {
        var groupEventsByDay = groupEventData?.GroupBy(model => model.Date.Date);
        groupEventsByDay?.ForEach(models =>
        {
            var text = $"{models.Count()} gruppenspezifische Ereignisse";

            foreach (var model in models)
            {
                text += "\n    " + model.Event;
            }

            var lineAnnotation = new LineAnnotation
            {
                StrokeThickness = 2,
                Color = OxyColor.FromArgb(0xff, 0x00, 0x99, 0x00),
                Type = LineAnnotationType.Vertical,
                X = models.Key.ToOADate(),
                Text = text
            };
            PlotModel.Annotations.Add(lineAnnotation);
            EventAnnotations.Add(lineAnnotation);
        });
    }
}
