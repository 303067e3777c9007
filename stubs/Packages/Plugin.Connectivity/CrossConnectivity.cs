// Stand-in for Plugin.Connectivity (not served here): connectivity that the host (a test) sets, written from the app's callers.
using System;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

    public interface IConnectivity
    {
        bool IsConnected { get; }
        event ConnectivityChangedEventHandler ConnectivityChanged;
    }
}

namespace Plugin.Connectivity
{
    public sealed class HostConnectivity : IConnectivity
    {
        private bool _isConnected = true;

        public event ConnectivityChangedEventHandler ConnectivityChanged;

        /// <summary>Connected until the host sets it; setting a new value raises ConnectivityChanged.</summary>
        public bool IsConnected
        {
            get => _isConnected;
            set
            {
                if (_isConnected == value) return;
                _isConnected = value;
                ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = value });
            }
        }
    }

    public static class CrossConnectivity
    {
        public static HostConnectivity Host { get; } = new HostConnectivity();
        public static IConnectivity Current => Host;
    }
}
