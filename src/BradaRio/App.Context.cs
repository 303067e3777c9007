/*
 * Gives pages a static session context whose User is rebuilt on every read from the current
 * username of the IAuthenticationService that Splat resolves, and reads the app's version from its
 * assembly.
 */
using BradaRio.Models;
using BradaRio.Services;
using Splat;

namespace BradaRio
{
    public partial class App
    {
        public static SessionContext Context { get; } = new SessionContext();

        // The signed-in user, as the pages read it.
        public class SessionContext
        {
            /// <summary>
            /// When no IAuthenticationService is registered, GetService yields null, so a user is
            /// still returned but with a null Username.
            /// </summary>
            public object User => new User { Username = Splat.Locator.Current.GetService<IAuthenticationService>()?.CurrentUsername };
        }
    }
}

namespace BradaRio.Models
{
    public class User
    {
        public string Username { get; set; }
    }
}

namespace BradaRio.Services
{
    public interface IAboutProvider
    {
        string Version { get; }
    }

    public class AboutProvider : IAboutProvider
    {
        public string Version => typeof(App).Assembly.GetName().Version?.ToString();
    }
}
