/*
 * Owns the OxyPlot PlotModel that every derived chart draws into, and manages a single grey text
 * overlay for messages such as the no-data notice. Setting OverlayText removes any previous
 * overlay and then adds a fresh one only for non-empty text.
 */
using BradaRio.ChartModels;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Annotations;
using OxyPlot.Series;
using BradaRio.Models;
using System.Collections.Generic;

namespace BradaRio.ChartModels;

public partial class BaseChartModel
{
    /// <summary>
    /// The last overlay created, kept so that the next assignment can remove it again.
    /// </summary>
    private RectangleAnnotation _textOverlay;

    public string OverlayText
    {
        set
        {
            // Removing first means the plot carries at most one text overlay, however often the
            // property is set.
            if (_textOverlay != null)
            {
                PlotModel.Annotations.Remove(_textOverlay);
            }

            if (string.IsNullOrEmpty(value))
            {
                PlotModel.InvalidatePlot(false);
                return;
            }

            CreateTextOverlay();

            _textOverlay.Text = value;

            PlotModel.Annotations.Add(_textOverlay);

            PlotModel.InvalidatePlot(false);
        }
    }

    public PlotModel PlotModel { get; private set; }

    public BaseChartModel()
    {
        PlotModel = new PlotModel();
    }

    private void CreateTextOverlay()
    {
        // A fixed rectangle in data coordinates, from 0 to 2000 on X and 0 to 1000 on Y.
        _textOverlay = new RectangleAnnotation
        {
            TextRotation = 0,
            Fill = OxyColor.FromArgb(200, 200, 200, 200),
            MinimumX = 0,
            MaximumX = 2000,
            MinimumY = 0,
            MaximumY = 1000,
            TextVerticalAlignment = OxyPlot.VerticalAlignment.Top
        };
    }
}
