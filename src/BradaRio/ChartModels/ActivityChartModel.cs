/*
 * Builds an OxyPlot chart of one animal's activity, rumination and heat readings over a date
 * range, with two shaded bands and the cow and group event lines from the base classes. The
 * constructor creates the date axis, two right-hand value axes, the two bands and three line
 * series once. Callers then call SetMinMax, which fixes the range and empties the series, and then
 * feed data through the Set…Data methods. Only SetRuminationData and SetMinMax recompute the
 * shared vertical maximum and the no-data text. Data set after rumination data therefore does not
 * raise the axes until the next recompute.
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

public class ActivityChartModel: BaseChartModelWithCowEvents
{

    private DateTimeAxis _dateAxis;
    private LinearAxis _activityAxis;
    private LinearAxis _heatAxis;

    private RectangleAnnotation _suspectOverlay;
    private RectangleAnnotation _heatOverlay;

    /// <summary>
    /// Write-only. It moves the lower edge of the suspect band; the upper edge follows the data
    /// maximum set in UpdateDateAxisMinMaxAndOverlayText.
    /// </summary>
    public double SuspectLevel
    {
        set => _suspectOverlay.MinimumY = value;
    }

    /// <summary>
    /// Same as SuspectLevel, for the green heat band.
    /// </summary>
    public double HeatLevel
    {
        set => _heatOverlay.MinimumY = value;
    }

    private LineSeries _activitySeries;
    private LineSeries _heatSeries;
    private LineSeries _ruminationSeries;

    /// <summary>
    /// Each Create method adds its object to the base PlotModel, so this sequence is the order in
    /// which axes, bands and series are added.
    /// </summary>
    public ActivityChartModel()
    {
        CreateDateAxis();
        CreateActivityAxis();
        CreateHeatAxis();
        CreateHeatOverlay();
        CreateSuspectOverlay();
        CreateActivitySeries();
        CreateHeatSeries();
        CreateRuminationSeries();
    }

    /// <summary>
    /// Empties the three series but keeps axes, bands and event lines. It does not redraw;
    /// SetMinMax redraws through UpdateDateAxisMinMaxAndOverlayText.
    /// </summary>
    public void Clear()
    {
        _activitySeries.Points.Clear();
        _heatSeries.Points.Clear();
        _ruminationSeries.Points.Clear();
    }

    /// <summary>
    /// Appends rather than replaces, so repeated calls without Clear or SetMinMax accumulate
    /// points. A null Value becomes NaN, which OxyPlot leaves as a gap in the line. This does not
    /// recompute the axis maximum.
    /// </summary>
    public void SetActivityData(List<DateTimeValue> activityData)
    {
        activityData.ForEach(value => _activitySeries.Points.Add(new DataPoint(value.Time.ToOADate(), value.Value ?? double.NaN)));
        PlotModel.InvalidatePlot(true);
    }

    public void SetHeatData(List<DateTimeValue> heatData)
    {
        heatData.ForEach(value => _heatSeries.Points.Add(new DataPoint(value.Time.ToOADate(), value.Value ?? double.NaN)));
        PlotModel.InvalidatePlot(true);
    }

    /// <summary>
    /// Unlike the activity and heat setters, this one also recomputes the shared maximum and the
    /// no-data text.
    /// </summary>
    public void SetRuminationData(List<DateTimeValue> ruminationData)
    {
        ruminationData.ForEach(value => _ruminationSeries.Points.Add(new DataPoint(value.Time.ToOADate(), value.Value ?? double.NaN)));
        UpdateDateAxisMinMaxAndOverlayText();
        PlotModel.InvalidatePlot(true);
    }

    /// <summary>
    /// Clears all points, so data must be set after this call.
    /// </summary>
    public void SetMinMax(DateTime startTime, DateTime endTime)
    {
        _dateAxis.Minimum = startTime.ToOADate();
        _dateAxis.Maximum = endTime.ToOADate();

        Clear();
        UpdateDateAxisMinMaxAndOverlayText();
    }

    /// <summary>
    /// Takes the largest Y of the three series. DefaultIfEmpty supplies a (0,0) point for an empty
    /// series, so with no data the maximum is 0. Example: activity peaks at 120, rumination at 45
    /// and heat at 80, so both axes and both bands top out at 120. Both axes start at 0 and share
    /// this maximum, so series on either axis use one vertical scale.
    /// </summary>
    private void UpdateDateAxisMinMaxAndOverlayText()
    {
        var selectY = new Func<DataPoint, double>(arg => arg.Y);
        var activityMax = _activitySeries.Points.DefaultIfEmpty().Max(selectY);
        var ruminationMax =  _ruminationSeries.Points.DefaultIfEmpty().Max(selectY);
        var heatMax = _heatSeries.Points.DefaultIfEmpty().Max(selectY);
        var max = Math.Max(Math.Max(activityMax, ruminationMax), heatMax);
        _suspectOverlay.MaximumY = max;
        _activityAxis.Maximum = max;
        _heatOverlay.MaximumY = max;
        _heatAxis.Maximum = max;
        // The no-data text appears only when all three series are empty; null removes the overlay.
        OverlayText = _activitySeries.Points.Count + _ruminationSeries.Points.Count + _heatSeries.Points.Count == 0 ? WordConstants.NoData : null;
        PlotModel.InvalidatePlot(true);
    }

    private void SetupLegend()
    {
        PlotModel.LegendSymbolLength = 12;
        PlotModel.LegendSymbolMargin = 4;
        PlotModel.LegendPadding = 0;
        PlotModel.LegendBorderThickness = 0;
        PlotModel.LegendBackground = OxyColors.Transparent;
    }

    private void CreateDateAxis()
    {

        // Shows the seven days up to today's midnight until SetMinMax replaces the range. Labels
        // look up a weekday abbreviation by the English DayOfWeek name and add the day of month,
        // so Monday the 3rd is looked up under "Monday" and shown with 3.
        _dateAxis = new DateTimeAxis
        {
            Position = AxisPosition.Bottom,
            LabelFormatter = d => $"{Translations.WeekdayAbbr.ResourceManager.GetString(DateTimeAxis.ToDateTime(d).DayOfWeek.ToString())} {DateTimeAxis.ToDateTime(d).Day}",
            IntervalLength = 100,
            IntervalType = DateTimeIntervalType.Auto,
            MajorTickSize = 5,
            MinorTickSize = 3,
            Minimum = DateTime.Today.AddDays(-7).ToOADate(),
            Maximum = DateTime.Today.ToOADate()
        };
        PlotModel.Axes.Add(_dateAxis);
    }

    private void CreateActivityAxis()
    {
        // Maximum starts at 0 and is replaced from the data. The key ties the activity and
        // rumination series to this axis.
        _activityAxis = new LinearAxis
        {
            Position = AxisPosition.Right,
            Key = YAxisKeys.ActivityAxis,
            Minimum = 0,
            Maximum = 0,
            IntervalLength = 30,
            MajorStep = 50,
            MinorStep = 5,
            MajorTickSize = 3,
            MinorTickSize = 0.5,
            Title = "Messwert",
        };

        PlotModel.Axes.Add(_activityAxis);
    }

    private void CreateHeatAxis()
    {

        // Carries only the heat series, through its key, and always receives the same maximum as
        // the activity axis.
        _heatAxis = new LinearAxis
        {
            Position = AxisPosition.Right,
            Key = YAxisKeys.HeatAxis,
            Minimum = 0,
            Maximum = 0,
            IntervalLength = 30,
            MajorStep = 50,
            MinorStep = 5,
            MajorTickSize = 3,
            MinorTickSize = 0.5,
            Title = "Brunsterkennung",
        };

        PlotModel.Axes.Add(_heatAxis);
    }

    private void CreateHeatOverlay()
    {
        // Translucent green band; MinimumY comes from HeatLevel and MaximumY from the data
        // maximum.
        _heatOverlay = new RectangleAnnotation
        {
            Fill = OxyColor.FromArgb(40, 0, 200, 0),
            MinimumX = 0.5, // relative value but does not seem to work
            MaximumX = 0.92, // relative value but does not seem to work
            TextRotation = 0,
            TextHorizontalAlignment = OxyPlot.HorizontalAlignment.Left,
            TextVerticalAlignment = OxyPlot.VerticalAlignment.Top
        };

        PlotModel.Annotations.Add(_heatOverlay);
    }

    private void CreateSuspectOverlay()
    {
        // Mostly opaque grey band spanning from SuspectLevel up to the data maximum.
        _suspectOverlay = new RectangleAnnotation
        {
            Fill = OxyColor.FromArgb(200, 200, 200, 200),
            MinimumX = 0.5, // relative value but does not seem to work
            MaximumX = 0.92, // relative value but does not seem to work
            TextRotation = 0,
            TextHorizontalAlignment = OxyPlot.HorizontalAlignment.Left,
            TextVerticalAlignment = OxyPlot.VerticalAlignment.Top
        };

        PlotModel.Annotations.Add(_suspectOverlay);

    }

    /// <summary>
    /// With tracker interpolation off, the tracker snaps to real points instead of values between
    /// them.
    /// </summary>
    private void CreateActivitySeries()
    {
        _activitySeries = new LineSeries
        {
            Title = "Aktivität",
            Color = OxyColors.DodgerBlue,
            MarkerFill = OxyColors.DarkBlue,
            StrokeThickness = 2,
            MarkerSize = 3,
            CanTrackerInterpolatePoints = false,
            YAxisKey = YAxisKeys.ActivityAxis
        };

        PlotModel.Series.Add(_activitySeries);

    }

    private void CreateRuminationSeries()
    {
        _ruminationSeries = new LineSeries
        {
            Title = "Wiederkauen",
            Color = OxyColors.DarkSeaGreen,
            MarkerFill = OxyColors.DarkOliveGreen,
            StrokeThickness = 2,
            MarkerSize = 3,
            CanTrackerInterpolatePoints = false,
            YAxisKey = YAxisKeys.ActivityAxis
        };

        PlotModel.Series.Add(_ruminationSeries);

    }

    private void CreateHeatSeries()
    {
        // Zero stroke thickness draws no connecting line between heat points.
        _heatSeries = new LineSeries
        {
            Title = "Brunst gesehen",
            Color = OxyColors.Red,
            MarkerFill = OxyColors.DarkRed,
            StrokeThickness = 0,
            MarkerSize = 5,
            CanTrackerInterpolatePoints = false,
            YAxisKey = YAxisKeys.HeatAxis
        };

        PlotModel.Series.Add(_heatSeries);
    }
}
