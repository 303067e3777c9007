using Xamarin.Forms;

namespace BradaRio.CustomControls
{
    public class NumericSearchBar : SearchBar
    {
        public NumericSearchBar()
        {
        }
    }
}
