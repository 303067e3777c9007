// Stand-in for Plugin.DeviceInfo (not served here): the device is the Xamarin.iOS stand-in, so the platform is iOS.
namespace Plugin.DeviceInfo.Abstractions
{
    public enum Platform
    {
        Android,
        iOS
    }

    public interface IDeviceInfo
    {
        Platform Platform { get; }
    }
}

namespace Plugin.DeviceInfo
{
    using Plugin.DeviceInfo.Abstractions;

    public static class CrossDeviceInfo
    {
        private sealed class DeviceInfo : IDeviceInfo
        {
            public Platform Platform => Platform.iOS;
        }

        public static IDeviceInfo Current { get; } = new DeviceInfo();
    }
}
