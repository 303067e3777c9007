using Xamarin.Forms;

namespace BradaRio.Pages
{
    // The live view that SettingsPageFactory.ShowLiveView opens for paid accounts.
    public class LivePage : ContentPage
    {
        /// <summary>
        /// Created once, on first use of the type, and then reused.
        /// </summary>
        public static LivePage Default { get; } = new LivePage();
    }
}
