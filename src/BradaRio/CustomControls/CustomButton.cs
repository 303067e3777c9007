/*
 * Subclasses Button with an empty constructor and adds no behaviour of its own.
 */
using Xamarin.Forms;

namespace BradaRio.CustomControls
{
    public class CustomButton : Button
    {
        public CustomButton()
        {
            
        }
    }
}
