/*
 * Charts how an animal's time budget changes in the days around an event. The x axis counts days
 * relative to the event centre and the y axis counts minutes. Six series (feed intensity,
 * ruminating, eating, inactive, active and highly active) are refilled together by SetBehaviour. A
 * vertical line at x = 0 marks the event centre. The title and that line's label embed the event
 * name passed to the constructor, so one instance serves one event type.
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

public class BehaviourAroundEventChartModel: BaseChartModel
{

    private readonly LinearAxis _dayOffsetAxis;

    private readonly LinearAxis _hoursPerDayAxis;

    private readonly LineSeries _ruminatingSeries;
    private readonly LineSeries _eatingSeries;
    private readonly LineSeries _notActiveSeries;
    private readonly LineSeries _activeSeries;
    private readonly LineSeries _highActiveSeries;
    private readonly LineSeries _feedfactorSeries;

    private readonly LineAnnotation _zeroLine;

    public BehaviourAroundEventChartModel(string eventName)
    {
        PlotModel.Title = $"{eventName}-verhalten";

        PlotModel.Padding = new OxyThickness(0, 5, 35, 0);

        // Extends half a day past the outer offsets. For example, EventCount 3 gives -2.5 to 2.5,
        // leaving a margin around integer offsets up to ±2.
        _dayOffsetAxis = new LinearAxis
        {
            Position = AxisPosition.Bottom,
            TickStyle = TickStyle.None,
            Key = "DayOffset",
            Minimum = -BehaviorAroundEventModel.EventCount + 0.5,
            Maximum = BehaviorAroundEventModel.EventCount - 0.5,
            IntervalLength = 100,
            MajorStep = 1,
            MinorStep = 1,
            MajorTickSize = 0,
            MinorTickSize = 0,
            Title = "Tag bezogen auf Ereignismitte",
        };
        PlotModel.Axes.Add(_dayOffsetAxis);

        // Starts at a full day's minutes; SetBehaviour replaces the maximum with the data's peak.
        // Major ticks fall every 60 minutes and minor ticks every 30.
        _hoursPerDayAxis = new LinearAxis
        {
            Position = AxisPosition.Left,
            TickStyle = TickStyle.Inside,
            Key = "HourOfDay",
            Minimum = 0,
            Maximum = BehaviorAroundEventModel.MinutesPerDay,
            IntervalLength = 100,
            MajorStep = 60,
            MinorStep = 30,
            MajorTickSize = 1,
            MinorTickSize = 0.5,
            Title = "Anzahl Minuten je Messintervall",
        };
        PlotModel.Axes.Add(_hoursPerDayAxis);

        _feedfactorSeries = new LineSeries { Title = "Futterintensität", Color = OxyColors.YellowGreen, StrokeThickness = 2, YAxisKey = "HourOfDay", LineStyle = LineStyle.Dot };
        PlotModel.Series.Add(_feedfactorSeries);
        _ruminatingSeries = new LineSeries { Title = "Wiederkauen", Color = OxyColors.DarkOliveGreen, StrokeThickness = 2, YAxisKey = "HourOfDay" };
        PlotModel.Series.Add(_ruminatingSeries);
        _eatingSeries = new LineSeries { Title = "Fressen", Color = OxyColors.LightBlue,  StrokeThickness = 2, YAxisKey = "HourOfDay" };
        PlotModel.Series.Add(_eatingSeries);
        _notActiveSeries = new LineSeries { Title = "Inaktiv", Color = OxyColors.Yellow, StrokeThickness = 2, YAxisKey = "HourOfDay", LineStyle = LineStyle.Dash };
        PlotModel.Series.Add(_notActiveSeries);
        _activeSeries = new LineSeries { Title = "Aktiv", Color = OxyColors.Blue, StrokeThickness = 2, YAxisKey = "HourOfDay", LineStyle = LineStyle.Dash };
        PlotModel.Series.Add(_activeSeries);
        _highActiveSeries = new LineSeries { Title = "Hochaktiv", Color = OxyColors.Red, StrokeThickness = 2, YAxisKey = "HourOfDay", LineStyle = LineStyle.Dash };
        PlotModel.Series.Add(_highActiveSeries);

        _zeroLine = new LineAnnotation
        {
            Type = LineAnnotationType.Vertical,
            X = 0,
            StrokeThickness = 2,
            Color = OxyColors.DarkSlateGray,
            Text = $"Mitte des Ereignisses \"{eventName}\"",
        };
        PlotModel.Annotations.Add(_zeroLine);

    }

    /// <summary>
    /// Empties all six series without redrawing; SetBehaviour calls this and then invalidates.
    /// </summary>
    public void Clear()
    {
        _ruminatingSeries.Points.Clear();
        _eatingSeries.Points.Clear();
        _notActiveSeries.Points.Clear();
        _activeSeries.Points.Clear();
        _highActiveSeries.Points.Clear();
        _feedfactorSeries.Points.Clear();
    }

    /// <summary>
    /// Replaces all points, and each model gives one x position shared by all six series. The y
    /// maximum is the larger of the peak across the five minute series and the feed factor peak.
    /// For example, 480 ruminating minutes and a feed factor of 600 give 600. maxFeedFactor starts
    /// at 0, so negative feed factors never lower the maximum.
    /// </summary>
    public void SetBehaviour(List<BehaviorAroundEventModel> behaviorsAroundEvent)
    {
        var maxFeedFactor = 0.0;

        Clear();
        behaviorsAroundEvent?.ForEach(model =>
        {
            _ruminatingSeries.Points.Add(new DataPoint((double)model.DaysAfterEvent, model.Ruminating));
            _eatingSeries.Points.Add(new DataPoint((double)model.DaysAfterEvent, model.Eating));
            _notActiveSeries.Points.Add(new DataPoint((double)model.DaysAfterEvent, model.NotActive));
            _activeSeries.Points.Add(new DataPoint((double)model.DaysAfterEvent, model.Active));
            _highActiveSeries.Points.Add(new DataPoint((double)model.DaysAfterEvent, model.HighActive));
            _feedfactorSeries.Points.Add(new DataPoint((double)model.DaysAfterEvent, model.Feedfactor));
            maxFeedFactor = Math.Max(maxFeedFactor, model.Feedfactor);
        });

        // The ruminating count stands for all series, since every model adds one point to each.
        // With no data, the axis falls back to MinutesPerDay.
        _hoursPerDayAxis.Maximum = _ruminatingSeries.Points.Count == 0 ? BehaviorAroundEventModel.MinutesPerDay : Math.Max(new[] { _ruminatingSeries, _eatingSeries, _notActiveSeries, _activeSeries, _highActiveSeries }.SelectMany(s => s.Points).Max(p => p.Y), maxFeedFactor);
        PlotModel.InvalidatePlot(true);
    }

    private void UpdateDateAxisMinMaxAndOverlayText()
    {
        PlotModel.InvalidatePlot(true);
    }
}
