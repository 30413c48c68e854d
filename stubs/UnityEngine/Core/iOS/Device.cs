// Stand-in for UnityEngine.iOS.Device: the device is not an iPhone X (the game runs as Android).
namespace UnityEngine.iOS
{
    public enum DeviceGeneration { Unknown = 0, iPhoneX = 39 }

    public sealed class Device
    {
        public static DeviceGeneration generation { get { return DeviceGeneration.Unknown; } }
    }
}
