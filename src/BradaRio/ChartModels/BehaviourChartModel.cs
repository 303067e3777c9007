/*
 * Draws five behaviour shares as stacked percentage columns on a category axis indexed by hour,
 * and shows each share's average over the visible columns as overlay text. SetData measures the
 * time span of the data, calls Clear to rebuild the PlotModel, axes and overlay, and adds one
 * column per BehaviourModel through AddModel. It then switches the axis between a day layout and
 * an hour layout. Zoom and pan are not disabled on the category axis, and every AxisChanged event
 * recomputes the averages over the new range by index, which needs the five series to have equal
 * length.
 */
using System;
using System.Collections.Generic;
using BradaRio.Models;
using BradaRio.Services;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyThickness = OxyPlot.OxyThickness;
using Splat;

namespace BradaRio.ChartModels
{
    public class BehaviourChartModel : BaseChartModel
    {
        /// <summary>
        /// Value axis fixed at 0..100.
        /// </summary>
        private LinearAxis _percentageAxis;
        /// <summary>
        /// Category axis; its visible index range, at most up to AbsoluteMaximum 23, selects the
        /// columns that are averaged.
        /// </summary>
        private CategoryAxis _dateAxis;
        /// <summary>
        /// Null after Clear until the first AddModel call. AddModel and the overlay both test this
        /// field alone to know whether the five series exist.
        /// </summary>
        private ColumnSeries _ruminatingSeries;
        /// <summary>
        /// Kept index-aligned with _ruminatingSeries, as are the three series below.
        /// </summary>
        private ColumnSeries _eatingSeries;
        private ColumnSeries _notActiveSeries;
        private ColumnSeries _activeSeries;
        private ColumnSeries _highActiveSeries;
        
        public BehaviourChartModel()
        {
            Clear();
        }
        
        public void Clear()
        {
            // Clears the signal AddModel uses; the old series stay attached to the discarded
            // PlotModel.
            _ruminatingSeries = null;
            Model = new PlotModel { Title = AnalyticsPage.Behaviour.ToString() };
            CreatePercentageAxis();
            CreateDateAxis();
            SetupLegend();
            // Refreshes the overlay for the new model, which has no series yet, so text from the
            // previous data does not linger.
            UpdateDateAxisMinMaxAndOverlayText();
        }

        /// <summary>
        /// The span is the last entry's time minus the first, so data is expected in time order.
        /// With fewer than two entries the span is zero and the hour layout is used.
        /// </summary>
        public void SetData(List<BehaviourModel> data)
        {
            var oldTitle = DateAxisTitle;
            TimeSpan dataDuration;
            
            if (data.Count >= 2)
            {
                // ^1 indexes the last element of the list.
                dataDuration = data[^1].Time - data[0].Time;
            }
            else
            {
                dataDuration = TimeSpan.FromSeconds(0);
            }

            Clear();

            foreach (var model in data)
            {
                AddModel(model);
            }

            // A span of two days or more gives rotated labels with outside ticks and the Date
            // title; anything shorter hides the axis and titles it in hours. Example: 00:00 to
            // 23:00 on the next day is about 1.96 days, so the hour layout.
            if (dataDuration.TotalDays >= 2)
            {
                _dateAxis.Angle = -45;
                _dateAxis.IsAxisVisible = true;
                _dateAxis.TickStyle = TickStyle.Outside;
                DateAxisTitle = WordConstants.Date;
            }
            else
            {
                _dateAxis.Angle = 0;
                _dateAxis.IsAxisVisible = false;
                _dateAxis.TickStyle = TickStyle.None;
                DateAxisTitle = WordConstants.Hours;
            }

            // The plot is invalidated here only when the title stayed the same.
            // InvalidatePlot(false) redraws with the new axis settings without rereading the
            // series data.
            if (oldTitle == DateAxisTitle)
            {
                Model.InvalidatePlot(false);
            }
        }
        
        /// <summary>
        /// Truncates the visible axis range to column indices, clamps the end to the data, and
        /// averages each series over those columns.
        /// </summary>
        private void UpdateDateAxisMinMaxAndOverlayText()
        {
            // Compared as a double, so any view that starts left of column 0, such as the axis
            // Minimum of -1, clears the overlay.
            if (_dateAxis.ActualMinimum < 0)
            {
                AxisOverlayText = string.Empty;
                return;
            }

            var startIndex = (int) _dateAxis.ActualMinimum;
            var endIndex = (int) _dateAxis.ActualMaximum;

            // Example: a view up to index 23 over 10 columns ends at index 9.
            if (_ruminatingSeries != null && endIndex > _ruminatingSeries.Items.Count-1)
            {
                endIndex = _ruminatingSeries.Items.Count-1;
            }

            // The startIndex > endIndex test catches a view that starts past the last column, for
            // example a start of 12 with only 10 columns. The longer text is shown unless a
            // registered IAuthorizationService reports IsPaid.
            if (_ruminatingSeries == null || _ruminatingSeries.Items.Count == 0 || _ruminatingSeries.Items.Count <= endIndex || startIndex > endIndex)
            {
                if (Locator.Current.GetService<IAuthorizationService>()?.IsPaid == true)
                {
                    AxisOverlayText = WordConstants.NoData;
                }
                else
                {
                    AxisOverlayText = $"{WordConstants.NoData} {WordConstants.YearsHistorie_NoData}";
                }
                
                return;
            }

            var ruminatingSum = 0;
            var eatingSum = 0;
            var notActiveSum = 0;
            var activeSum = 0;
            var highActiveSum = 0;
            
            // Values are truncated to int before they are added.
            for (var i = startIndex; i <= endIndex; i++)
            {
                ruminatingSum += (int) _ruminatingSeries.Items[i].Value;
                eatingSum += (int) _eatingSeries.Items[i].Value;
                notActiveSum += (int) _notActiveSeries.Items[i].Value;
                activeSum += (int) _activeSeries.Items[i].Value;
                highActiveSum += (int) _highActiveSeries.Items[i].Value;
            }

            // Rounds with the to-even default: 22.5 becomes 22 and 25.25 becomes 25.
            AxisOverlayText = $"{WordConstants.Ruminating}: ⌀{(int)Math.Round(ruminatingSum /  (double) ((endIndex -startIndex)+1))}%{Environment.NewLine}" +
                              $"{WordConstants.Feeding}: ⌀{(int)Math.Round(eatingSum /  (double) ((endIndex -startIndex)+1))}%{Environment.NewLine}" +
                              $"{WordConstants.NotActive}: ⌀{(int)Math.Round(notActiveSum /  (double) ((endIndex -startIndex)+1))}%{Environment.NewLine}" +
                              $"{WordConstants.NormalActive}: ⌀{(int)Math.Round(activeSum /  (double) ((endIndex -startIndex)+1))}%{Environment.NewLine}" +
                              $"{WordConstants.HighActive}: ⌀{(int)Math.Round(highActiveSum /  (double) ((endIndex -startIndex)+1))}%";
        }

        /// <summary>
        /// Horizontal legend below the plot, listing the series in reverse of the order they were
        /// added.
        /// </summary>
        private void SetupLegend()
        {
            Model.IsLegendVisible = true;
            Model.LegendBackground = OxyColors.White;
            Model.LegendItemAlignment = OxyPlot.HorizontalAlignment.Center;
            Model.LegendItemSpacing = 3;
            Model.LegendItemOrder = LegendItemOrder.Reverse;
            Model.LegendMargin = PlotConstants.LegendMargins;
            Model.LegendOrientation = LegendOrientation.Horizontal;
            Model.LegendPadding = PlotConstants.LegendMargins;
            Model.LegendPosition = LegendPosition.BottomCenter;
            Model.LegendSymbolLength = PlotConstants.LegendMargins;
            Model.LegendColumnSpacing = 3;
            Model.LegendLineSpacing = 3;
            Model.LegendFontSize = PlotConstants.LegendTextFontSize;
        }

        /// <summary>
        /// The category index doubles as the hour. Labels print the index as "5:00" in English and
        /// as "5" otherwise, and German adds the unit "Uhr".
        /// </summary>
        private void CreateDateAxis()
        {
            // Minimum -1 with zero padding leaves one empty slot left of column 0. AbsoluteMaximum
            // 23 stops scrolling at the 24th column, and MinimumRange ElementsShownMin limits how
            // narrow the view can get.
            _dateAxis = new CategoryAxis
            {
                Position = AxisPosition.Bottom,
                Font = FontConstants.AxisFont,
                FontSize = FontConstants.AxisFontSize,
                Unit = LanguageManager.Current.Translator.LanguageCode == LanguageConfig.GermanLanguage ? "Uhr" : null,
                Minimum = -1,
                Maximum = PlotConstants.ElementsShownMax -1,
                AbsoluteMinimum = -1,
                MinimumPadding = 0,
                MaximumPadding = 0,
                MinimumRange = PlotConstants.ElementsShownMin,
                AbsoluteMaximum = 23,
                LabelFormatter = value =>
                {
                        // Math.Round turns a fractional position into a whole number, using the
                        // to-even rule at .5.
                        var hoursString =  $"{Math.Round(value)}";
                        return LanguageManager.Current.Translator.LanguageCode == LanguageConfig.EnglishLanguage ? $"{hoursString}:00" : $"{hoursString}";
                }
            };
            
            // Recomputes the overlay on every range change, including zoom and pan.
            _dateAxis.AxisChanged += (sender, args) => { UpdateDateAxisMinMaxAndOverlayText(); };
            
            Model.Axes.Add(_dateAxis);
        }

        /// <summary>
        /// 0..100 is both the starting range and the absolute limit.
        /// </summary>
        private void CreatePercentageAxis()
        {
            _percentageAxis = new LinearAxis
            {
                Position = AxisPosition.Left, 
                Font = FontConstants.AxisFont,
                FontSize = FontConstants.AxisFontSize,
                Minimum = 0,
                Maximum = 100, 
                AbsoluteMinimum = 0,
                AbsoluteMaximum = 100,
                IsAxisVisible = true, 
                ExtraGridlineStyle = LineStyle.None,
                MajorTickSize = 5,
                AxisTickToLabelDistance = PlotConstants.AxisTextBoxMargin,
                LabelFormatter = value => $"{value} %",
            };
            
            Model.Axes.Add(_percentageAxis);
        }

        /// <summary>
        /// Builds all five series on the first call after Clear, then appends one column to each
        /// series.
        /// </summary>
        private void AddModel(BehaviourModel model)
        {
            if (_ruminatingSeries == null)
            {
                // The shared StackGroup makes OxyPlot stack the five series into one column per
                // category.
                _ruminatingSeries = new ColumnSeries
                {
                    FillColor = OxyColor.FromRgb(255, 127, 30),
                    StrokeColor = OxyColor.FromRgb(255, 127, 30),
                    XAxisKey = _dateAxis.Key,
                    YAxisKey = _percentageAxis.Key,
                    StackGroup = AnalyticsPage.BehaviourPercentage.ToString()
                };
                
                _eatingSeries = new ColumnSeries
                {
                    FillColor = OxyColor.FromRgb(243, 130, 241), 
                    StrokeColor = OxyColor.FromRgb(243, 130, 241),
                    XAxisKey = _dateAxis.Key, 
                    YAxisKey = _percentageAxis.Key,
                    StackGroup = AnalyticsPage.BehaviourPercentage.ToString()
                };
                
                _notActiveSeries = new ColumnSeries
                {
                    FillColor = OxyColor.FromRgb(162, 162, 162), 
                    StrokeColor = OxyColor.FromRgb(162, 162, 162),
                    XAxisKey = _dateAxis.Key, 
                    YAxisKey = _percentageAxis.Key,
                    StackGroup = AnalyticsPage.BehaviourPercentage.ToString()
                };
                
                _activeSeries = new ColumnSeries
                {
                    FillColor = OxyColor.FromRgb(0, 167, 167), 
                    StrokeColor = OxyColor.FromRgb(0, 167, 167),
                    XAxisKey = _dateAxis.Key, 
                    YAxisKey = _percentageAxis.Key,
                    StackGroup = AnalyticsPage.BehaviourPercentage.ToString()
                };
                
                _highActiveSeries = new ColumnSeries
                {
                    FillColor = OxyColor.FromRgb(4, 77, 131), 
                    StrokeColor = OxyColor.FromRgb(4, 77, 131),
                    XAxisKey = _dateAxis.Key, 
                    YAxisKey = _percentageAxis.Key,
                    StackGroup = AnalyticsPage.BehaviourPercentage.ToString()
                };

                // Series order sets the stacking order, with ruminating at the base.
                Model.Series.Add(_ruminatingSeries);
                Model.Series.Add(_eatingSeries);
                Model.Series.Add(_notActiveSeries);
                Model.Series.Add(_activeSeries);
                Model.Series.Add(_highActiveSeries);
                
                // Makes OxyPlot reread the series data on the next render.
                Model.InvalidatePlot(true);
            }
            
            // Items are appended in list order, so column index i is the i-th BehaviourModel
            // passed to SetData.
            _ruminatingSeries.Items.Add(new ColumnItem(model.Ruminating));
            _eatingSeries.Items.Add(new ColumnItem(model.Eating));
            _notActiveSeries.Items.Add(new ColumnItem(model.NotActive));
            _activeSeries.Items.Add(new ColumnItem(model.Active));
            _highActiveSeries.Items.Add(new ColumnItem(model.HighActive));
        }
    }
}
