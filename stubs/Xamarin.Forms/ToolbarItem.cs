// Stand-in for Xamarin.Forms (not served here): a page's toolbar item, written from the app's callers.
using System.Windows.Input;

namespace Xamarin.Forms;

public class ToolbarItem : Element
{
    public string Text { get; set; }
    public ICommand Command { get; set; }

    // A tap, as the device delivers it.
    public void SendClicked()
    {
        if (Command?.CanExecute(null) == true) Command.Execute(null);
    }
}
