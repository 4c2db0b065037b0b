// Stand-in for Android.OS.StrictMode (Mono.Android): the policies the app sets are kept (the device has no checks to run).
namespace Android.OS
{
    public static class StrictMode
    {
        public static ThreadPolicy ThreadPolicyAtual { get; private set; }
        public static VmPolicy VmPolicyAtual { get; private set; }

        public static void SetThreadPolicy(ThreadPolicy policy) => ThreadPolicyAtual = policy;
        public static void SetVmPolicy(VmPolicy policy) => VmPolicyAtual = policy;
        /// <summary>
        /// Gives null until SetThreadPolicy is called; Android returns the default policy, never
        /// null.
        /// </summary>
        public static ThreadPolicy GetThreadPolicy() => ThreadPolicyAtual;
        public static VmPolicy GetVmPolicy() => VmPolicyAtual;

        public sealed class ThreadPolicy : Java.Lang.Object
        {
            internal ThreadPolicy(System.Collections.Generic.IReadOnlyCollection<string> regras) { Regras = regras; }
            public System.Collections.Generic.IReadOnlyCollection<string> Regras { get; }

            public sealed class Builder : Java.Lang.Object
            {
                readonly System.Collections.Generic.HashSet<string> regras = new System.Collections.Generic.HashSet<string>();
                Builder Com(string r) { regras.Add(r); return this; }
                public Builder DetectAll() => Com("all");
                public Builder DetectCustomSlowCalls() => Com("customSlowCalls");
                public Builder DetectDiskReads() => Com("diskReads");
                public Builder DetectDiskWrites() => Com("diskWrites");
                public Builder DetectNetwork() => Com("network");
                public Builder DetectResourceMismatches() => Com("resourceMismatches");
                public Builder DetectUnbufferedIo() => Com("unbufferedIo");
                public Builder PenaltyLog() => Com("penaltyLog");
                public Builder PenaltyDeath() => Com("penaltyDeath");
                /// <summary>
                /// This clears the penalties too, whereas Android's PermitAll only turns off
                /// detection and keeps the penalties.
                /// </summary>
                public Builder PermitAll() { regras.Clear(); return this; }
                public ThreadPolicy Build() => new ThreadPolicy(new System.Collections.Generic.List<string>(regras));
            }
        }

        public sealed class VmPolicy : Java.Lang.Object
        {
            internal VmPolicy(System.Collections.Generic.IReadOnlyCollection<string> regras) { Regras = regras; }
            public System.Collections.Generic.IReadOnlyCollection<string> Regras { get; }

            public sealed class Builder : Java.Lang.Object
            {
                readonly System.Collections.Generic.HashSet<string> regras = new System.Collections.Generic.HashSet<string>();
                Builder Com(string r) { regras.Add(r); return this; }
                public Builder DetectAll() => Com("all");
                public Builder DetectActivityLeaks() => Com("activityLeaks");
                public Builder DetectContentUriWithoutPermission() => Com("contentUriWithoutPermission");
                public Builder DetectFileUriExposure() => Com("fileUriExposure");
                public Builder DetectLeakedClosableObjects() => Com("leakedClosableObjects");
                public Builder DetectLeakedRegistrationObjects() => Com("leakedRegistrationObjects");
                public Builder DetectLeakedSqlLiteObjects() => Com("leakedSqlLiteObjects");
                public Builder PenaltyLog() => Com("penaltyLog");
                public Builder PenaltyDeath() => Com("penaltyDeath");
                public VmPolicy Build() => new VmPolicy(new System.Collections.Generic.List<string>(regras));
            }
        }
    }
}
