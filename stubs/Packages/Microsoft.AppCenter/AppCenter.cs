// Stand-in for Microsoft.AppCenter, .Analytics and .Crashes (not served here): keeps what would be sent, for tests to read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    // Analytics and Crashes keep what they are given whether started or not.
    public static class AppCenter
    {
        /// <summary>
        /// Does nothing here; the SDK configures itself with the secret and starts the given
        /// services, and drops Analytics and Crashes calls made before that.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public sealed class TrackedEvent
    {
        public TrackedEvent(string name, IDictionary<string, string> properties)
        {
            Name = name;
            Properties = properties == null ? new Dictionary<string, string>() : new Dictionary<string, string>(properties);
        }

        public string Name { get; }
        public IReadOnlyDictionary<string, string> Properties { get; }
    }

    public static class Analytics
    {
        private static readonly List<TrackedEvent> _events = new List<TrackedEvent>();

        public static IReadOnlyList<TrackedEvent> Events
        {
            get { lock (_events) return _events.ToList(); }
        }

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            lock (_events) _events.Add(new TrackedEvent(name, properties));
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        private static readonly List<Exception> _errors = new List<Exception>();

        public static IReadOnlyList<Exception> Errors
        {
            get { lock (_errors) return _errors.ToList(); }
        }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            lock (_errors) _errors.Add(exception);
        }
    }
}
