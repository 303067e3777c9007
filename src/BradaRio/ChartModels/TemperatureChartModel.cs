/*
 * Plots an animal's temperature and its group's temperature as two lines over a date-time axis, in
 * °C or °F, and writes summaries of both for the visible span into the overlay text. Clear reads
 * the Fahrenheit setting first, since the axis unit and limits, the group tracker text and every
 * plotted point depend on it. It then builds the axes and series and loads empty data. Init and
 * the two setters keep the raw readings for the overlay and fill the series with converted values
 * shifted up by 0.5, while OnChartEvents recolours the animal line.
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
using OxyThickness = OxyPlot.OxyThickness;
using Splat;

namespace BradaRio.ChartModels
{
	public class TemperatureChartModel : BaseChartModelWithCowEvents
	{
		private DateTimeAxis _dateAxis;
		private LinearAxis _temperatureAxis;

		private LineSeries _animalTemperatureSeries;
		private LineSeries _groupTemperatureSeries;
		
		/// <summary>
		/// Snapshot taken by Clear; a change to the user setting has no effect until Clear runs
		/// again.
		/// </summary>
		private bool fahrenheitEnabled;
		/// <summary>
		/// Raw readings as passed in, null until the first setter call. The overlay works from
		/// these lists, not from the shifted points.
		/// </summary>
		private List<DateTimeValue> AnimalTemperatureData;
		private List<DateTimeValue> GroupTemperatureData;
		/// <summary>
		/// Backing value for OnChartEvents.
		/// </summary>
		private int _onChartEvents;

		public TemperatureChartModel()
		{
			Clear();
		}
		
		public void Clear()
		{
			fahrenheitEnabled = UserSettings.Instance.FahrenheitEnabled;
			Model = new PlotModel { Title = AnalyticsPage.Temperature.ToString() };
			CreateDateAxis();
			CreateAnimalTemperatureAxis();
			CreateAnimalTemperatureSeries();
			CreateGroupTemperatureSeries();
			SetAnimalTemperatureData(new List<DateTimeValue>());
			SetGroupTemperatureData(new List<DateTimeValue>());
			UpdateDateAxisMinMaxAndOverlayText();
		}

		private void CreateDateAxis()
		{
			_dateAxis = new DateTimeAxis
			{
				Tag = WordConstants.Date,
				Position = AxisPosition.Bottom,
				Font = FontConstants.AxisFont,
				FontSize = FontConstants.AxisFontSize,
				TickStyle = TickStyle.Outside,
				ExtraGridlineThickness = 0.25,
				MajorTickSize = 7.5,
				MajorStep = 1.0,
				MinorTickSize = 3,
				MinorStep = 0.25,
				MinimumPadding = 0,
				MaximumPadding = 0,
				MinimumRange = PlotConstants.DaysShownMin,
				IsPanEnabled = false,
				IsZoomEnabled = false,
				TicklineColor = OxyColor.FromArgb(60, 0, 0, 0),
				LabelFormatter = value =>
				{
					var dateTime = DateTimeAxis.ToDateTime(value);
				
					// When the absolute range is wider than DaysShownMax days, the label follows
					// the current steps in days; otherwise AxisDateTimeInfoHelper formats it.
					if (
						_dateAxis.AbsoluteMaximum - _dateAxis.AbsoluteMinimum >
						PlotConstants.DaysShownMax)
					{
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
				
					return AxisDateTimeInfoHelper.GetFormattedLabelForDateRanges(dateTime);
				}
			};
			
			// Every change of the date axis range recomputes the overlay.
			_dateAxis.AxisChanged += (sender, args) => { UpdateDateAxisMinMaxAndOverlayText(); };
			
			Model.Axes.Add(_dateAxis);
		}
		
		private void CreateAnimalTemperatureAxis()
		{
			// The limits are 25 to 45 °C converted with Shown, which is 77 to 113 in Fahrenheit.
			// Labels subtract 0.5 and round away from zero: a tick at 39 becomes 38.5 and reads
			// 39.
			_temperatureAxis = new LinearAxis
			{
				Tag = WordConstants.Temperature,
				Position = AxisPosition.Left,
				Font = FontConstants.AxisFont,
				FontSize = FontConstants.AxisFontSize,
				AbsoluteMinimum = Shown(25),
				AbsoluteMaximum = Shown(45),
				Unit = fahrenheitEnabled ? "°F" : "°C",
				MinorStep = 0.5,
				MinimumMinorStep = 0.5,
				MajorStep = 1,
				MajorTickSize = 5,
				MinimumMajorStep = 1,
				MinorTicklineColor = OxyColors.Transparent,
				MinorTickSize = 0,
				AxisTickToLabelDistance = PlotConstants.AxisTextBoxMargin,
				ExtraGridlineColor = OxyColors.Red,
				ExtraGridlines = new double[] { 0 },
				LabelFormatter = value => Math.Round(value - 0.5, MidpointRounding.AwayFromZero).ToString()
			};
			
			Model.Axes.Add(_temperatureAxis);
		}

		private void CreateAnimalTemperatureSeries()
		{
			_animalTemperatureSeries = new LineSeries
			{
				StrokeThickness = 3,
				XAxisKey = _dateAxis.Key,
				YAxisKey = _temperatureAxis.Key
			};
			
			Model.Series.Add(_animalTemperatureSeries);
		}
		
		private void CreateGroupTemperatureSeries()
		{
			_groupTemperatureSeries = new LineSeries
			{
				StrokeThickness = 1,
				DataFieldX = "Date",
				DataFieldY = "Value",
				XAxisKey = _dateAxis.Key,
				YAxisKey = _temperatureAxis.Key,
				TrackerFormatString = $"{Environment.NewLine}{WordConstants.GroupOfAnimals}: {{4:0.0}}{(fahrenheitEnabled ? "°F" : "°C")}"
			};

			// Black in Fahrenheit mode. Otherwise the new series still has its automatic colour,
			// so the teal default applies.
			var defaultColor = Xamarin.Forms.Color.FromRgb(0, 167, 167).ToOxyColor();
			if (fahrenheitEnabled)
			{
				_groupTemperatureSeries.Color = OxyColors.Black;
			}
			else
			{
				_groupTemperatureSeries.Color = _groupTemperatureSeries.Color.IsAutomatic() ? defaultColor : _groupTemperatureSeries.Color;
			}
		
			Model.Series.Add(_groupTemperatureSeries);
		}
		
		private void UpdateDateAxisMinMaxAndOverlayText()
		{
			// Either list is null while Clear is still building the chart, so the overlay stays
			// empty until both setters have run.
			if (_dateAxis.ActualMinimum < 0 || AnimalTemperatureData == null || GroupTemperatureData == null)
			{
				AxisOverlayText = string.Empty;
				return;
			}

			// Only the animal readings decide whether there is no data; an empty group list alone
			// still produces summaries.
			if (AnimalTemperatureData.Count == 0)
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

			// The helper gets the raw readings and the Fahrenheit flag, so its values carry none
			// of the 0.5 shift.
			AxisOverlayText = AxisDateTimeInfoHelper.GetDateTimeValueText(WordConstants.AnimalTemperature, AnimalTemperatureData, from, to, fahrenheitEnabled);
			AxisOverlayText += Environment.NewLine;
			AxisOverlayText += AxisDateTimeInfoHelper.GetDateTimeValueText(WordConstants.GroupTemperature, GroupTemperatureData, from, to, fahrenheitEnabled);
		}
		
		// A temperature in °C as the user wants to see it.
		private double Shown(double celsius) => fahrenheitEnabled ? celsius * 9 / 5 + 32 : celsius;

		// Draws both temperature series of the page.
		public void Init(TemperaturePageModel model)
		{
			// The group setter runs second and is the one that refreshes the overlay and redraws,
			// so both lists are in place when that happens. A null page model loads two empty
			// lists.
			SetAnimalTemperatureData(model?.AnimalTemperatures ?? new List<DateTimeValue>());
			SetGroupTemperatureData(model?.GroupTemperatures ?? new List<DateTimeValue>());
		}

		// Greater than 0 when the animal's temperature is out of range: its line turns red.
		public int OnChartEvents
		{
			get => _onChartEvents;
			set
			{
				_onChartEvents = value;
				// OxyColors.Automatic hands the colour choice back to OxyPlot;
				// InvalidatePlot(true) redraws at once.
				_animalTemperatureSeries.Color = value > 0 ? OxyColors.Red : OxyColors.Automatic;
				Model.InvalidatePlot(true);
			}
		}

		public void SetAnimalTemperatureData(List<DateTimeValue> animalTemperatureData)
		{
			// Two or more readings title the axis Date; fewer title it Hours.
			if (animalTemperatureData.Count >= 2)
			{
				DateAxisTitle = WordConstants.Date;
			}
			else
			{
				DateAxisTitle = WordConstants.Hours;
			}

			AnimalTemperatureData = animalTemperatureData;
			// This setter neither refreshes the overlay nor invalidates the plot;
			// SetGroupTemperatureData does both.
			_animalTemperatureSeries.Points.Clear();

			foreach (var value in animalTemperatureData)
			{
				// A null reading becomes NaN. Example: 38.5 °C is drawn at 39.0, or in Fahrenheit
				// at 101.3 + 0.5 = 101.8.
				_animalTemperatureSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Time), Shown(value.Value ?? double.NaN) + 0.5));
			}
		}
		
		public void SetGroupTemperatureData(List<DateTimeValue> groupTemperatureData)
		{
			GroupTemperatureData = groupTemperatureData;
			_groupTemperatureSeries.Points.Clear();
			
			foreach (var value in groupTemperatureData)
			{
				_groupTemperatureSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Time), Shown(value.Value ?? double.NaN) + 0.5));
			}

			// The overlay is refreshed before the redraw is requested.
			UpdateDateAxisMinMaxAndOverlayText();
			Model.InvalidatePlot(true);
		}
	}
}
