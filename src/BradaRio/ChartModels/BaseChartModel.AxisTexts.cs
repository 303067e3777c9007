using System.Linq;
using OxyPlot;
using OxyPlot.Axes;

namespace BradaRio.ChartModels
{
    public partial class BaseChartModel
    {
        private string _dateAxisTitle;
        private string _axisOverlayText;

        // The behaviour, nutrition and temperature charts draw into Model; it is the same object as PlotModel, so event lines land on it.
        public PlotModel Model
        {
            get => PlotModel;
            set => PlotModel = value;
        }

        public string DateAxisTitle
        {
            get => _dateAxisTitle;
            set
            {
                _dateAxisTitle = value;
                // Only the first bottom axis gets the title. The value is stored even when no such
                // axis exists yet.
                var axis = PlotModel?.Axes.FirstOrDefault(a => a.Position == AxisPosition.Bottom);
                if (axis != null)
                    axis.Title = value;
            }
        }

        public string AxisOverlayText
        {
            get => _axisOverlayText;
            set
            {
                _axisOverlayText = value;
                // OverlayText dereferences PlotModel, so the value is only stored while there is
                // no model.
                if (PlotModel != null)
                    OverlayText = value;
            }
        }
    }
}
