// Stand-in for Android.OS.PowerManager and its WakeLock (Mono.Android): wake locks the app holds (kept, counted).
using System;
using Android.Runtime;

namespace Android.OS
{
    [Flags]
    public enum WakeLockFlags
    {
        Partial = 1,
        ScreenDim = 6,
        ScreenBright = 10,
        Full = 26,
        ProximityScreenOff = 32,
        AcquireCausesWakeup = 268435456,
        OnAfterRelease = 536870912
    }

    public sealed class PowerManager : Java.Lang.Object
    {
        internal static PowerManager Padrao { get; } = new PowerManager();

        PowerManager() { }

        /// <summary>
        /// Fixed answers: the device is always interactive, power saving is off, and no package
        /// name ignores battery optimizations.
        /// </summary>
        public bool IsInteractive => true;
        public bool IsPowerSaveMode => false;
        public bool IsIgnoringBatteryOptimizations(string packageName) => false;

        public WakeLock NewWakeLock([GeneratedEnum] WakeLockFlags levelAndFlags, string tag) => new WakeLock(levelAndFlags, tag);

        public sealed class WakeLock : Java.Lang.Object
        {
            int contagem;

            internal WakeLock(WakeLockFlags flags, string tag)
            {
                Flags = flags;
                Tag = tag;
            }

            public WakeLockFlags Flags { get; }
            public string Tag { get; }
            public bool IsHeld => contagem > 0;

            public void Acquire() => contagem++;
            public void Acquire(long timeout)
            {
                contagem++;
                // When the timeout ends, one count is taken back instead of the whole lock being
                // released as on Android.
                Android.Host.Dispositivo.PostDelayed(() => { if (contagem > 0) contagem--; }, timeout);
            }

            public void Release()
            {
                if (contagem == 0) throw new Java.Lang.RuntimeException("WakeLock under-locked " + Tag);
                contagem--;
            }
        }
    }
}
