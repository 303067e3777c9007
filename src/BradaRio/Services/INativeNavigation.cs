/*
 * Declares platform navigation to open either the find-my-cow screen or the main screen.
 */
namespace BradaRio.Services
{
    internal interface INativeNavigation
    {
        void OpenFindMyCow();
        void OpenMain();
    }
}
