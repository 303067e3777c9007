using BradaRio.Views;

namespace BradaRio.Models
{
    // A row of an alert list: the alert and the icon of its kind.
    public class AlertListItemModel
    {
        public AlertModel Model { get; }

        public AlertListItemModel(AlertModel model)
        {
            Model = model;
        }

        /// <summary>
        /// Alert types other than Heat, Health and Any get a null icon. Model must not be null.
        /// </summary>
        public string Icon =>
            Model.AlertType == AlertType.Heat ? Alert.HeatIcon
            : Model.AlertType == AlertType.Health ? Alert.HealthIcon
            : Model.AlertType == AlertType.Any ? Alert.AnyIcon : null;
    }
}
