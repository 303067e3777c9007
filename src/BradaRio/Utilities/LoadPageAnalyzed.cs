/*
 * Declares an empty static class in the Utilities namespace.
 */
using BradaRio.ViewModels;
using BradaRio.Views;

using Xamarin.Forms;

namespace BradaRio.Utilities
{
    public static class LoadPageAnalyzed
    {
    }
}
