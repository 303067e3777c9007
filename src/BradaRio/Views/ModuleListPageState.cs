/*
 * Module list page states; Search is the only one declared.
 */
namespace BradaRio.Views
{
    public enum ModuleListPageState
    {
        Search
    }
}
