/*
 * Declares one call that shows a short toast message to the user.
 */
namespace BradaRio.Services
{
    public interface IUserGuiService
    {
        void Toast(string message);
    }
}
