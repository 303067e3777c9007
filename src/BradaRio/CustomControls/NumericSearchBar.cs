/*
 * A SearchBar whose Search method runs the bound SearchCommand with the current Text.
 */
using Xamarin.Forms;

namespace BradaRio.CustomControls
{
    public class NumericSearchBar : SearchBar
    {
        public NumericSearchBar()
        {
        }

        public void Search()
        {
            // Does nothing when no command is bound or CanExecute returns false.
            if (SearchCommand?.CanExecute(Text) == true) SearchCommand.Execute(Text);
        }
    }
}
