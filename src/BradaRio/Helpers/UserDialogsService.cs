/*
 * Shows an alert that the data connection dropped, with translated message and title.
 */
using Acr.UserDialogs;
using BradaRio.Translations;

namespace BradaRio.Helpers;

public static class UserDialogsService
{
    public static void NetworkError()
    {
        UserDialogs.Instance.Alert(Word.DataConnectionDisconnected, Word.NoInternet);
    }
}
