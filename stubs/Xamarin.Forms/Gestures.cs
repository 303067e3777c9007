// Stand-in for Xamarin.Forms (not served here): a view's tap gesture and a row's context actions, written from the app's callers.
using System;

namespace Xamarin.Forms;

public interface IGestureRecognizer { }

public sealed class TapGestureRecognizer : Element, IGestureRecognizer
{
    public event EventHandler Tapped;

    // A tap on the view that holds this recognizer, as the device's user would make it.
    public void SendTapped(View sender) => Tapped?.Invoke(sender, EventArgs.Empty);
}

// A context action of a row (the cell's BindingContext is its BindingContext).
public class MenuItem : Element
{
    public string Text { get; set; }
    public event EventHandler Clicked;

    // The user chose the action.
    public void Activate() => Clicked?.Invoke(this, EventArgs.Empty);
}
