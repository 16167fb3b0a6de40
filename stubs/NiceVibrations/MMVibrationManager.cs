// Stand-in for MoreMountains.NiceVibrations (Nice Vibrations package): haptics on a device with no vibration motor, so calls do nothing.
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes
    {
        Selection,
        Success,
        LightImpact,
        MediumImpact
    }

    public static class MMVibrationManager
    {
        public static void Haptic(HapticTypes type, bool defaultToRegularVibrate = false, bool alsoRumble = false, MonoBehaviour coroutineSupport = null)
        {
        }

        public static void Vibrate()
        {
        }
    }
}
