/*
 * Shows a short toast message through the shared Acr.UserDialogs instance.
 */
using Acr.UserDialogs;
using BradaRio.Core.Interfaces;

namespace BradaRio.Services
{
    public class UserGuiService : IUserGuiService
    {
        public void Toast(string message)
        {
            UserDialogs.Instance.Toast(message);
        }
    }
}
