/*
 * Subclasses Label with an empty constructor and adds no behaviour of its own.
 */
using Xamarin.Forms;

namespace BradaRio.CustomControls
{
    public class CustomLabel : Label
    {
        public CustomLabel()
        {

        }
    }
}
