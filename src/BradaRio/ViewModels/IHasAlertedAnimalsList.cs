/*
 * Declares a settable reactive derived list of alerted animals for view models.
 */
using BradaRio.Models;
using ReactiveUI.Legacy;

namespace BradaRio.ViewModels
{
    public interface IHasAlertedAnimalsList
    {
        IReactiveDerivedList<AnimalModel> AlertedAnimalsList { get; set; }
    }
}
