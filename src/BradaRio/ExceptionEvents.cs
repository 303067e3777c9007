namespace BradaRio
{
    // MessagingCenter messages for errors the app shows to the user.
    public static class ExceptionEvents
    {
        /// <summary>
        /// Each key is its member's name, so renaming a member changes the key that senders and
        /// subscribers share.
        /// </summary>
        public const string InternetConnection = nameof(InternetConnection);
        public const string Handle = nameof(Handle);
    }
}
