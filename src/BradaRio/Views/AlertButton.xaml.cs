/*
 * Shows one alert icon in a list row, choosing an embedded SVG and an opacity from what the view
 * is bound to and from CowListViewSettings. On each binding-context change, the handler turns an
 * AlertListItemModel's icon, an AlertModel's type, or an AnimalListItemModel's type and animal
 * into the AlertType setter. That setter draws the icon and remembers the choice in
 * CurrentAlertType. Setting Animal hooks its PropertyChanged, so acknowledgement changes re-run
 * ReloadData. ReloadData blanks the icon for a missing or acknowledged animal or when indicators
 * are off, and otherwise redraws the remembered type. Any other context clears the icon.
 */
using System.Windows.Input;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;
using NControl.Controls;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    /// <summary>
    /// Selects which icon the button shows; None keeps a blank image at reduced opacity.
    /// </summary>
    public enum AlertType
    {
        None,
        Any,
        Heat,
        Health
    }

    public partial class AlertButton : RoundCornerView
    {
        public ICommand Command { set; get; }

        private AnimalModel _animal;

        /// <summary>
        /// Unhooks the previous animal before hooking the new one, so a reused button reacts only
        /// to its current animal; ReloadData runs even for null, which blanks the icon.
        /// </summary>
        public AnimalModel Animal
        {
            get => _animal;
            set
            {
                if (_animal != null) _animal.PropertyChanged -= HandlePropertyChange;
                _animal = value;
                if (_animal != null) _animal.PropertyChanged += HandlePropertyChange;
                ReloadData();
            }
        }

        public AlertType AlertType
        {
            set
            {
                // The blank image is set first, so None, and any value outside the four cases, end
                // up showing it; an outside value leaves opacity and CurrentAlertType unchanged.
                CurrentAlertImage = "largeblank.svg";
                switch (value)
                {
                    case AlertType.None:
                        IconView.Opacity = 0.3;
                        CurrentAlertType = AlertType.None;
                        break;
                    case AlertType.Any:
                        CurrentAlertImage = "cow_probable_alert.svg";
                        CurrentAlertType = AlertType.Any;
                        IconView.Opacity = 1;
                        break;
                    case AlertType.Heat:
                        CurrentAlertImage = "alert_heat.svg";
                        CurrentAlertType = AlertType.Heat;
                        IconView.Opacity = 1;
                        break;
                    case AlertType.Health:
                        CurrentAlertImage = "alert_health.svg";
                        CurrentAlertType = AlertType.Health;
                        IconView.Opacity = 1;
                        break;
                }
            }
        }

        private string CurrentAlertImage
        {
            // Loads an embedded resource; for example, "alert_heat.svg" becomes
            // BradaRio.Images.alert_heat.svg.
            set => IconView.Source = ImageSource.FromResource($"BradaRio.Images.{value}");
        }

        public AlertType CurrentAlertType { private set; get; }

        public AlertButton()
        {
            InitializeComponent();

            BindingContextChanged += (sender, e) =>
            {
                var bindableObject = sender as AlertButton;
                if (bindableObject?.BindingContext is AlertListItemModel || bindableObject?.BindingContext is AlertModel)
                {
                    if (bindableObject.BindingContext is AlertListItemModel)
                    {
                        var bindingContext = (AlertListItemModel) bindableObject.BindingContext;
                        // An icon matching none of the three constants leaves the previous alert
                        // type and image in place.
                        if (bindingContext.Icon == Alert.HeatIcon)
                        {
                            AlertType = AlertType.Heat;
                        }
                        else if (bindingContext.Icon == Alert.HealthIcon)
                        {
                            AlertType = AlertType.Health;
                        }
                        else if (bindingContext.Icon == Alert.AnyIcon)
                        {
                            AlertType = AlertType.Any;
                        }
                    }
                    else
                    {
                        var bindingContext = (AlertModel) bindableObject.BindingContext;
                        AlertType = bindingContext.AlertType;
                    }
                }
                else if (bindableObject?.BindingContext is AnimalListItemModel item)
                {
                    // The type is stored before Animal is set, because the Animal setter calls
                    // ReloadData, which re-applies CurrentAlertType.
                    AlertType = item.AlertType;
                    Animal = item.Animal;
                }
                else
                {
                    Clear();
                }
            };
        }

        // A tap on the button runs its command with the button (the list page's NavigateToChartCommand).
        private void HandleTapped(object sender, System.EventArgs e)
        {
            Command?.Execute(this);
        }

        private void HandlePropertyChange(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only an acknowledgement change redraws the icon; other property changes on the
            // animal are ignored.
            if (e.PropertyName == "UserAcknowledgedAlert")
            {
                ReloadData();
            }
        }

        private void Clear()
        {
            // Empties the icon; with indicators on it stays as a faint 0.3-opacity slot, and
            // otherwise it is fully transparent.
            if (CowListViewSettings.ShowAlertIndicators)
            {
                IconView.Opacity = 0.3;
                IconView.Source = null;
            }
            else
            {
                IconView.Opacity = 0;
                IconView.Source = null;
            }
        }

        private void ReloadData()
        {
            // For example, an acknowledged animal with indicators on shows the blank image at 0.3
            // opacity. CurrentAlertType is not touched here, so if the acknowledgement is later
            // cleared, the else branch restores the stored icon.
            if (Animal == null || Animal.UserAcknowledgedAlert || !CowListViewSettings.ShowAlertIndicators)
            {
                CurrentAlertImage = "largeblank.svg";
                if (CowListViewSettings.ShowAlertIndicators)
                {
                    IconView.Opacity = 0.3;
                }
                else
                {
                    IconView.Opacity = 0;
                }
            }
            else
            {
                AlertType = CurrentAlertType;
            }
        }
    }
}
