using UnityEngine;

public static class PlatformPluginsManager
{
    /// <summary>
    /// The Bluetooth plug-in of the mobile players; there is none on a computer.
    /// </summary>
    public static BluetoothPlugin bluetooth;

    public static bool IsMobile
    {
        get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; }
    }

    public static bool IsComputer
    {
        get { return !IsMobile; }
    }
}

public static class RealDeltaTime
{
    public static float GetRealTimeDelta()
    {
        return Time.unscaledDeltaTime;
    }
}
