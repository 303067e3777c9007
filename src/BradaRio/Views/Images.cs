/*
 * Menu images; ImageResources maps each name to a lower-case png file name.
 */
namespace BradaRio.Views
{
    public enum Images
    {
        Menu_FindMyCow,
        Menu_Devices,
        Menu_Settings,
        Menu_About
    }
}
