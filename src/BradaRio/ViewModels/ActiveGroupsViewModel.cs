/*
 * Keeps the most recent filter passed to ConstructFilter, readable through Filter.
 */
namespace BradaRio.ViewModels
{
    public class ActiveGroupsViewModel
    {
        public object Filter { get; private set; }

        public void ConstructFilter(object owner, object filter) => Filter = filter;
    }
}
