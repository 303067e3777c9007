namespace BradaRio.Services
{
    public interface IPlatformUtilites
    {
        void OpenBrowser(string url);
    }
}
