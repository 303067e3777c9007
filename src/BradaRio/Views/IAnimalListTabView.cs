/*
 * A tab view of animal lists that re-sorts them asynchronously on request.
 */
using System.Threading.Tasks;

namespace BradaRio.Views
{
    public interface IAnimalListTabView
    {
        Task SortLists();
    }
}
