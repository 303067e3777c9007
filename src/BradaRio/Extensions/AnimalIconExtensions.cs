namespace BradaRio.Extensions
{
    public static class AnimalIconExtensions
    {
        // Font Awesome: a cow for animals that calved, a baby face for young stock.
        public static string GetGenderIcon(this bool isCow) => isCow ? "\uf6c8" : "\uf77c";
    }
}
