/*
 * A page that exposes the tab view holding its animal lists.
 */
namespace BradaRio.Views
{
    public interface ModularPageWithAnimalList
    {
        IAnimalListTabView AnimalListTabView { get; }
    }
}
