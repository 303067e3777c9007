/*
 * Goal names; each constant's value equals its own name, here "SwitchToSearch".
 */
namespace BradaRio.Views
{
    public static class Goals
    {
        public const string SwitchToSearch = nameof(SwitchToSearch);
    }
}
