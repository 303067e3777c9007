/*
 * Builds one row of the animal list: four field rows, each with a left and a right Grid cell, plus
 * the alert child. When the binding context changes, a plain AnimalModel is first wrapped in an
 * AnimalListItemModel. Once the context is that item, ReconfigureView rebuilds every row from the
 * field types in CowListViewSettings, and ReloadData passes the item's alert type and animal to
 * the alert child. ConfigureRow fills each cell from CowListString field details, with either an
 * Image whose resource is picked per item or a Label bound to a path. HandlePropertyChange reacts
 * to setting names by rebuilding a row and reloading.
 */
using System.Windows.Input;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    /// <summary>
    /// Selects which animal value a field row shows; None leaves the row empty.
    /// </summary>
    public enum AnimalListFieldType
    {
        None,
        FertilityState,
        DaysInMilking,
        LactationNumber,
        DaysBeforeCalving,
        Age,
        NumberOfInseminations,
        DaysSinceLastPregnancy,
        DaysSinceLastInseminationDate,
        ChewingActivityHeatColumn
    }

    public partial class AnimalListItemView : Grid
    {
        /// <summary>
        /// Setter-only; each assignment clears and rebuilds both cells of the first row, so
        /// assigning the same value again still recreates the views.
        /// </summary>
        public AnimalListFieldType FirstFieldType
        {
            set => ConfigureRow(FirstFieldLeft, FirstFieldRight, value);
        }

        public AnimalListFieldType SecondFieldType
        {
            set => ConfigureRow(SecondFieldLeft, SecondFieldRight, value);
        }

        public AnimalListFieldType ThirdFieldType
        {
            set => ConfigureRow(ThirdFieldLeft, ThirdFieldRight, value);
        }

        public AnimalListFieldType FourthFieldType
        {
            set => ConfigureRow(FourthFieldLeft, FourthFieldRight, value);
        }

        /// <summary>
        /// These three setters forward to the child view named Alert, which does its own redraw.
        /// </summary>
        public AlertType AlertType
        {
            set => Alert.AlertType = value;
        }

        public AnimalModel Animal
        {
            set => Alert.Animal = value;
        }

        public ICommand Command
        {
            set => Alert.Command = value;
        }

        public AnimalListItemView()
        {
            InitializeComponent();

            BindingContextChanged += (sender, e) =>
            {
                var bindableObject = sender as AnimalListItemView;
                if (bindableObject?.BindingContext is AnimalModel animal)
                {
                    // Reassigning the context inside its own change handler raises the event
                    // again. The second pass takes the branch below with the wrapped item, so a
                    // raw AnimalModel is configured only through the wrapper.
                    bindableObject.BindingContext = new AnimalListItemModel(animal);
                }
                else if (bindableObject?.BindingContext is AnimalListItemModel)
                {
                    ReconfigureView();
                    ReloadData();
                }
                else
                {
                    // Any other context, including null, empties all eight cells; cell visibility
                    // and the alert child are left as they were.
                    Clear();
                }
            };
        }

        private void HandlePropertyChange(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the second and third rows follow setting changes, and only to a non-None field,
            // so switching one to None keeps its old cells. Data is reloaded for every property
            // name.
            switch (e.PropertyName)
            {
                case "SecondListField" when CowListViewSettings.SecondListField != AnimalListFieldType.None:
                    SecondFieldType = CowListViewSettings.SecondListField;
                    break;
                case "ThirdListField" when CowListViewSettings.ThirdListField != AnimalListFieldType.None:
                    ThirdFieldType = CowListViewSettings.ThirdListField;
                    break;
            }

            ReloadData();
        }

        private void ReconfigureView()
        {
            Clear();

            // Field types come from the shared CowListViewSettings rather than from the bound
            // item.
            FirstFieldType = CowListViewSettings.FirstListField;
            SecondFieldType = CowListViewSettings.SecondListField;
            ThirdFieldType = CowListViewSettings.ThirdListField;
            FourthFieldType = CowListViewSettings.FourthListField;
        }

        /// <summary>
        /// Both cell elements must be Grids, or the casts throw InvalidCastException. For None, the
        /// cells are emptied but their visibility is not changed.
        /// </summary>
        private static void ConfigureRow(VisualElement rowLeft, VisualElement rowRight,
            AnimalListFieldType fieldType)
        {
            ((Grid) rowLeft).Children.Clear();
            ((Grid) rowRight).Children.Clear();
            if (fieldType != AnimalListFieldType.None)
            {
                // Each side prefers an image-source function, then a text binding path, and hides
                // its cell when the detail gives neither.
                var fieldDetail = CowListString.Instance.GetFieldDetails(fieldType);

                if (fieldDetail.SourceLeft != null)
                {
                    var imageLeft = new Image();
                    imageLeft.WidthRequest = 22;
                    // The resource name is picked per item when the image gets an
                    // AnimalListItemModel context, which it inherits once added to the cell Grid;
                    // the captured fieldDetail supplies the function for every later context.
                    imageLeft.BindingContextChanged += (sender, e) =>
                    {
                        var bindableObject = sender as Image;
                        if (bindableObject?.BindingContext is AnimalListItemModel)
                        {
                            var bindingContext = (AnimalListItemModel) bindableObject.BindingContext;

                            bindableObject.Source =
                                ImageSource.FromResource(fieldDetail.SourceLeft(bindingContext));
                        }
                    };
                    rowLeft.IsVisible = true;
                    ((Grid) rowLeft).Children.Add(imageLeft);
                }
                else if (fieldDetail.TextPathLeft != null)
                {
                    var textLeft = new Label();
                    textLeft.FontSize = 14;
                    textLeft.VerticalTextAlignment = TextAlignment.Center;
                    textLeft.HorizontalTextAlignment = TextAlignment.Start;
                    textLeft.TextColor = Color.FromHex("#252525");
                    textLeft.BindingContextChanged += (sender, e) =>
                    {
                        if (textLeft.BindingContext is AnimalListItemModel)
                        {
                            // Binds Text to the detail's path on the item, so the label follows
                            // the data through binding rather than being set once.
                            textLeft.SetBinding(Label.TextProperty, fieldDetail.TextPathLeft);
                        }
                    };
                    rowLeft.IsVisible = true;
                    ((Grid) rowLeft).Children.Add(textLeft);
                }
                else
                {
                    rowLeft.IsVisible = false;
                }

                if (fieldDetail.SourceRight != null)
                {
                    var imageRight = new Image();
                    imageRight.WidthRequest = 22;
                    imageRight.BindingContextChanged += (sender, e) =>
                    {
                        var bindableObject = sender as Image;
                        if (bindableObject?.BindingContext is AnimalListItemModel)
                        {
                            var bindingContext = (AnimalListItemModel) bindableObject.BindingContext;

                            bindableObject.Source =
                                ImageSource.FromResource(fieldDetail.SourceRight(bindingContext));
                        }
                    };
                    rowRight.IsVisible = true;
                    ((Grid) rowRight).Children.Add(imageRight);
                }
                else if (fieldDetail.TextPathRight != null)
                {
                    var textRight = new Label();
                    textRight.BindingContextChanged += (sender, e) =>
                    {
                        if (textRight.BindingContext is AnimalListItemModel)
                        {
                            textRight.SetBinding(Label.TextProperty, fieldDetail.TextPathRight);
                        }
                    };
                    textRight.FontSize = 14;
                    textRight.VerticalTextAlignment = TextAlignment.Center;
                    textRight.HorizontalTextAlignment = TextAlignment.End;
                    textRight.TextColor = Color.FromHex("#252525");
                    rowRight.IsVisible = true;
                    ((Grid) rowRight).Children.Add(textRight);
                }
                else
                {
                    // With neither an image nor a text path the right cell is hidden; a later
                    // field type that has one makes it visible again.
                    rowRight.IsVisible = false;
                }
            }
        }

        private void Clear()
        {
            FirstFieldLeft.Children.Clear();
            FirstFieldRight.Children.Clear();
            SecondFieldLeft.Children.Clear();
            SecondFieldRight.Children.Clear();
            ThirdFieldLeft.Children.Clear();
            ThirdFieldRight.Children.Clear();
            FourthFieldLeft.Children.Clear();
            FourthFieldRight.Children.Clear();
        }

        private void ReloadData()
        {
            // The alert type is pushed before the animal, because the Animal setter on the alert
            // child triggers its reload, which re-applies the stored type.
            if (BindingContext is AnimalListItemModel item)
            {
                AlertType = item.AlertType;
                Animal = item.Animal;
            }
        }
    }
}
