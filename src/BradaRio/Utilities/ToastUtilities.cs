/*
 * Extension that shows a toast with the localized no-internet title and the message about a
 * disconnected data connection.
 */
using Acr.UserDialogs;
using BradaRio.Translations;

namespace BradaRio.Utilities
{
    public static class ToastUtilities
    {
        public static void ShowNoInternetWarning(this IUserDialogs dlgs)
        {
            new Toast(
                Word.NoInternet,
                Word.DataConnectionDisconnected,
                2000
            ).Show();
        }
    }
}
