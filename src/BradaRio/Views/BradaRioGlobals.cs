namespace BradaRio.Views
{
    public static class BradaRioGlobals
    {
        public const string PersistantApplicationSettingsKey = "PersistantApplicationSettings";
    }
}
