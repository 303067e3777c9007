/*
 * Carries the animal id and title a page opens with; both are fixed once constructed.
 */
namespace BradaRio.Models
{
    public class ActivityPageModel
    {
        public ActivityPageModel(int animalId, string title)
        {
            AnimalId = animalId;
            Title = title;
        }

        public int AnimalId { get; }

        public string Title { get; }
    }
}
