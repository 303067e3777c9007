/*
 * Holds the messenger key that asks the user to log in, whose value equals its own name.
 */
namespace BradaRio.Helpers;

public static class MessengerKeys
{
    public const string PleaseLogin = nameof(PleaseLogin);
}
