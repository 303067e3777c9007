/*
 * Plots five behaviour durations and a feed factor as lines over a date-time axis, and writes a
 * summary of each series for the visible time span into the overlay text. Clear rebuilds the
 * PlotModel and creates the two axes before the series, because each series copies their keys; it
 * then calls SetNutritionData with an empty list. SetNutritionData refills all six series from
 * GroupOverview entries, moves the feed factor line to a separate right axis when its values run
 * high, forces a model update and refreshes the overlay. The date axis's AxisChanged handler also
 * recomputes the overlay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BradaRio.Models;
using BradaRio.Services;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;
using DataPoint = OxyPlot.DataPoint;
using Splat;

namespace BradaRio.ChartModels
{
	public class NutritionByDayChartModel : BaseChartModelWithGroupEvents
	{
		/// <summary>
		/// Its ActualMinimum and ActualMaximum, converted back to DateTime, bound the overlay
		/// summaries.
		/// </summary>
		private DateTimeAxis _dateAxis;
		/// <summary>
		/// Left axis keyed "Hours", shared by the five behaviour lines and, for small values, by
		/// the feed factor.
		/// </summary>
		private LinearAxis _averageHoursAxis;

		/// <summary>
		/// Starts on the hours axis; SetNutritionData may move it to the "FeedFactor" axis.
		/// </summary>
		private LineSeries _feedFactorSeries;
		private LineSeries _highActiveSeries;
		private LineSeries _activeSeries;
		private LineSeries _notActiveSeries;
		private LineSeries _eatingSeries;
		private LineSeries _ruminationSeries;
		
		public NutritionByDayChartModel()
		{
			Clear();
		}
		
		public void Clear()
		{
			Model = new PlotModel { Title = AnalyticsPage.NutritionByDay.ToString() };
			CreateDateAxis();
			CreateAverageHoursAxis();
			CreateRuminationSeries();
			CreateEatingSeries();
			CreateNotActiveSeries();
			CreateActiveSeries();
			CreateHighActiveSeries();
			CreateFeedFactorSeries();
			// Runs the full refill on an empty list. This sets the Hours title and adds the
			// FeedFactor axis to the new model.
			SetNutritionData(new List<GroupOverview>());
			UpdateDateAxisMinMaxAndOverlayText();
		}
		
		/// <summary>
		/// Expects entries in time order, since the span is the last time minus the first.
		/// </summary>
		public void SetNutritionData(List<GroupOverview> nutritionData)
		{
			if (nutritionData.Count >= 2)
			{
				var dataDuration = nutritionData[^1].Time - nutritionData[0].Time;
				// A span up to and including DaysShownMin days keeps the Hours title; a longer
				// span switches to Date.
				if (dataDuration.TotalDays <= PlotConstants.DaysShownMin)
				{
					DateAxisTitle = WordConstants.Hours;
				}
				else
				{
					DateAxisTitle = WordConstants.Date;
				}
			}
			else
			{
				DateAxisTitle = WordConstants.Hours;
			}
		
			// All six series are cleared first, so a call with fewer entries leaves no stale
			// points behind.
			_ruminationSeries.Points.Clear();
			_eatingSeries.Points.Clear();
			_highActiveSeries.Points.Clear();
			_activeSeries.Points.Clear();
			_notActiveSeries.Points.Clear();
			_feedFactorSeries.Points.Clear();
			
			// Starting at 0 means a data set with only zero or negative feed factors counts as
			// maximum 0 and stays on the hours axis.
			var maxFeedFactor = 0.0;
			foreach (var value in nutritionData)
			{
				// Each behaviour value is divided by 60 to be drawn on the hours axis; x is the
				// time as an OxyPlot date double.
				_ruminationSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Time), value.Ruminating / 60));
				_eatingSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Time), value.Eating / 60));
				_notActiveSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Time), value.NotActive / 60));
				_activeSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Time), value.Active / 60));
				_highActiveSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Time), value.HighActive / 60));
				_feedFactorSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Time), value.FeedFactor));

				maxFeedFactor = Math.Max(maxFeedFactor, value.FeedFactor);
			}
			
			// Feed factors up to AverageFeedFactorDefaultMax share the hours axis, whose
			// AbsoluteMaximum is that value plus 3. A single higher value moves the whole line to
			// the "FeedFactor" axis.
			_feedFactorSeries.YAxisKey = maxFeedFactor <= PlotConstants.AverageFeedFactorDefaultMax ? _averageHoursAxis.Key : "FeedFactor";

			// Added once per PlotModel, so the first call after Clear adds it. The axis has a
			// floor at 0 but no absolute maximum.
			if (Model.Axes.All(x => x.Key != "FeedFactor"))
			{
				Model.Axes.Add(new LinearAxis
				{
					Key = "FeedFactor",
					Tag = WordConstants.FeedFactor,
					Position = AxisPosition.Right,
					Font = FontConstants.AxisFont,
					FontSize = FontConstants.AxisFontSize,
					AbsoluteMinimum = 0,
					MinorStep = 0.1,
					MinorTicklineColor = OxyColors.Transparent,
					MinorTickSize = 2.5,
					AxisTickToLabelDistance = PlotConstants.AxisTextBoxMargin,
					MinimumPadding = 0,
					MaximumPadding = 0
				});
			}

			((IPlotModel)Model).Update(true);
			// Runs after the model update, so the axis range it reads is current.
			UpdateDateAxisMinMaxAndOverlayText();
		}

		/// <summary>
		/// Summarises each series between the visible start and end times through
		/// AxisDateTimeInfoHelper: the behaviours with the unit "h", the feed factor without a
		/// unit.
		/// </summary>
		private void UpdateDateAxisMinMaxAndOverlayText()
		{
			// A visible range that starts below date double 0 clears the overlay.
			if (_dateAxis.ActualMinimum < 0)
			{
				AxisOverlayText = string.Empty;
				return;
			}

			// All six series are filled together, so an empty feed factor series means no data at
			// all. The longer text is shown unless a registered IAuthorizationService reports
			// IsPaid.
			if (_feedFactorSeries.Points.Count == 0)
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

			var from = DateTimeAxis.ToDateTime(_dateAxis.ActualMinimum);
			var to = DateTimeAxis.ToDateTime(_dateAxis.ActualMaximum);

			AxisOverlayText = AxisDateTimeInfoHelper.GetDateTimeValueText(WordConstants.Rumination, _ruminationSeries, from, to, "h");
			AxisOverlayText += Environment.NewLine;
			AxisOverlayText += AxisDateTimeInfoHelper.GetDateTimeValueText(WordConstants.Eating, _eatingSeries, from, to, "h");
			AxisOverlayText += Environment.NewLine;
			AxisOverlayText += AxisDateTimeInfoHelper.GetDateTimeValueText(WordConstants.NotActive, _notActiveSeries, from, to, "h");
			AxisOverlayText += Environment.NewLine;
			AxisOverlayText += AxisDateTimeInfoHelper.GetDateTimeValueText(WordConstants.NormalActive, _activeSeries, from, to, "h");
			AxisOverlayText += Environment.NewLine;
			AxisOverlayText += AxisDateTimeInfoHelper.GetDateTimeValueText(WordConstants.HighActive, _highActiveSeries, from, to, "h");
			AxisOverlayText += Environment.NewLine;
			AxisOverlayText += AxisDateTimeInfoHelper.GetDateTimeValueText(WordConstants.FeedFactor, _feedFactorSeries, from, to, string.Empty);
		}

		private void CreateDateAxis()
		{
			_dateAxis = new DateTimeAxis()
			{
				Position = AxisPosition.Bottom,
				Font = FontConstants.AxisFont,
				FontSize = FontConstants.AxisFontSize,
				TickStyle = TickStyle.Outside,
				ExtraGridlineThickness = 0.25,
				MajorTickSize = 7.5,
				MajorStep = 1.0,
				MinorTickSize = 3,
				MinorStep = 0.25,
				IsZoomEnabled = false,
				IsPanEnabled = false,
				TicklineColor = OxyColor.FromArgb(60, 0, 0, 0),
				LabelFormatter = value =>
				{
					var dateTime = DateTimeAxis.ToDateTime(value);
				
					// Steps are in days. A major step of 30 or more gives year and month; a step
					// of 1 or more gives month and day. Below one day the minor step decides: at
					// least a day gives "MM.dd.", at least an hour (1/24) gives "HH", anything
					// smaller gives "HH:mm". Example: a major step of 0.5 with a minor step of
					// 0.25 gives "HH".
					switch (_dateAxis.ActualMajorStep)
					{
						case double n when n >= 30:
							return dateTime.ToString("yy MMM");
						case double n when n >= 7:
							return dateTime.ToString("MMM dd");
						case double n when n >= 1:
							return dateTime.ToString("MMM dd");
						default:
							switch (_dateAxis.ActualMinorStep)
							{
								case double i when i >= 1:
									return dateTime.ToString("MM.dd.");
								case double i when i >= 1.0 / 24:
									return dateTime.ToString("HH");
								default:
									return dateTime.ToString("HH:mm");
							}
					}
				}
			};
			
			// Every change of the date axis range recomputes the overlay.
			_dateAxis.AxisChanged += (sender, args) => { UpdateDateAxisMinMaxAndOverlayText(); };
			
			Model.Axes.Add(_dateAxis);
		}
		
		private void CreateAverageHoursAxis()
		{
			// The floor of -0.5 keeps a line at 0 hours off the bottom edge of the plot.
			_averageHoursAxis = new LinearAxis
			{
				Tag = WordConstants.Hours,
				Key = "Hours",
				Position = AxisPosition.Left,
				Font = FontConstants.AxisFont,
				FontSize = FontConstants.AxisFontSize,
				Minimum = -0.5,
				AbsoluteMinimum = -0.5,
				AbsoluteMaximum = PlotConstants.AverageFeedFactorDefaultMax + 3,
				MinorStep = 0.5,
				MinimumMinorStep = 0.5,
				ExtraGridlineColor = OxyColors.Red,
				AxisTitleDistance = FontConstants.AxisLabelDistance,
				AxisTickToLabelDistance = PlotConstants.AxisTextBoxMargin,
			};
			
			Model.Axes.Add(_averageHoursAxis);
		}
		
		private void CreateRuminationSeries()
		{
			// In the tracker text, {4:0.0} shows the point's Y value with one decimal; the doubled
			// braces escape the interpolated string.
			_ruminationSeries = new LineSeries
			{
				Tag = WordConstants.Ruminating,
				StrokeThickness = 3,
				XAxisKey = _dateAxis.Key,
				YAxisKey = _averageHoursAxis.Key,
				Color = Xamarin.Forms.Color.FromHex("#FF7F1E").ToOxyColor(),
				Background = OxyColors.Transparent,
				TrackerFormatString = $"{WordConstants.Ruminating}: {{4:0.0}}" + WordConstants.Hours
			};

			Model.Series.Add(_ruminationSeries);
		}
		
		private void CreateEatingSeries()
		{
			_eatingSeries = new LineSeries
			{
				Tag = WordConstants.Feeding,
				StrokeThickness = 3,
				XAxisKey = _dateAxis.Key,
				YAxisKey = _averageHoursAxis.Key,
				Color = Xamarin.Forms.Color.FromHex("#F382F1").ToOxyColor(),
				TrackerFormatString = $"{WordConstants.Feeding}: {{4:0.0}}" + WordConstants.Hours,
			};

			Model.Series.Add(_eatingSeries);
		}
		
		private void CreateNotActiveSeries()
		{
			_notActiveSeries = new LineSeries
			{
				Tag = WordConstants.NotActive,
				StrokeThickness = 3,
				XAxisKey = _dateAxis.Key,
				YAxisKey = _averageHoursAxis.Key,
				Color = Xamarin.Forms.Color.FromHex("#A2A2A2").ToOxyColor(),
				TrackerFormatString = $"{WordConstants.NotActive}: {{4:0.0}}" + WordConstants.Hours,
			};

			Model.Series.Add(_notActiveSeries);
		}
		
		private void CreateActiveSeries()
		{
			_activeSeries = new LineSeries
			{
				Tag = WordConstants.NormalActive,
				StrokeThickness = 3,
				XAxisKey = _dateAxis.Key,
				YAxisKey = _averageHoursAxis.Key,
				Color = Xamarin.Forms.Color.FromHex("#00a7a7").ToOxyColor(),
				TrackerFormatString = $"{WordConstants.NormalActive}: {{4:0.0}}" + WordConstants.Hours,
			};

			Model.Series.Add(_activeSeries);
		}
		
		private void CreateHighActiveSeries()
		{
			_highActiveSeries = new LineSeries
			{
				Tag = WordConstants.HighActive,
				StrokeThickness = 3,
				XAxisKey = _dateAxis.Key,
				YAxisKey = _averageHoursAxis.Key,
				Color = Xamarin.Forms.Color.FromHex("#044d83").ToOxyColor(),
				TrackerFormatString = $"{WordConstants.HighActive}: {{4:0.0}}" + WordConstants.Hours,
			};

			Model.Series.Add(_highActiveSeries);
		}
		
		private void CreateFeedFactorSeries()
		{
			// Created on the hours axis like the others; SetNutritionData reassigns its YAxisKey
			// for each data set.
			_feedFactorSeries = new LineSeries
			{
				Tag = WordConstants.FeedFactor,
				StrokeThickness = 3,
				XAxisKey = _dateAxis.Key,
				YAxisKey = _averageHoursAxis.Key,
				Color = OxyColors.Green,
				TrackerFormatString = $"{WordConstants.FeedFactor}: {{4:0.0}}"
			};
			
			Model.Series.Add(_feedFactorSeries);
		}
	}
}
