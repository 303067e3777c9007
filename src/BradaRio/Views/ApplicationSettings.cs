/*
 * Settings record: carousel positions of three views and one separation flag, all freely settable.
 */
namespace BradaRio.Views
{
    public class ApplicationSettings
    {
        public int AnimalModuleCarouselPosition { get; set; }
        public int CowDetailsCarouselPosition { get; set; }
        public bool IsSeperationT1D { get; set; }
        public int BehaviourAroundEventCarouselPosition { get; set; }
    }
}
