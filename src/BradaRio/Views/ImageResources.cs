/*
 * Image file names from Images; e.g. Menu_About gives "menu_about.png".
 */
namespace BradaRio.Views
{
    public static class ImageResources
    {
        public static string GetImage(Images image) => $"{image.ToString().ToLowerInvariant()}.png";
    }
}
