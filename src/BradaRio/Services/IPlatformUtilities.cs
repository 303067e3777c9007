/*
 * Platform hook that opens a given URL in a browser.
 */
namespace BradaRio.Services
{
    public interface IPlatformUtilities
    {
        void OpenBrowser(string url);
    }
}
