/*
 * Subclasses Entry with an empty constructor and adds no behaviour of its own.
 */
using Xamarin.Forms;

namespace BradaRio.CustomControls
{
    public class SoftkeyboardDisabledEntry : Entry
    {
        public SoftkeyboardDisabledEntry()
        {
            
        }
    }
}
