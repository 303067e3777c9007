/*
 * Shared constant: the key string for persistent application settings.
 */
namespace BradaRio.Views
{
    public static class BradaRioGlobals
    {
        public const string PersistentApplicationSettingsKey = "PersistantApplicationSettings";
    }
}
