/*
 * Shows a toast reading "title: message" for the given number of milliseconds through the dialogs
 * library.
 */
using System;
using Acr.UserDialogs;

namespace BradaRio.Utilities
{
    public class Toast(string title, string message, int durationMilliseconds)
    {
        public void Show() => UserDialogs.Instance.Toast($"{title}: {message}", TimeSpan.FromMilliseconds(durationMilliseconds));
    }
}
