// Stand-in for Java.Lang.JavaSystem, Java.Lang.Math and Java.Lang.Runtime (Mono.Android): clock, maths and memory of the process.
using System;

namespace Java.Lang
{
    public static class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        public static long NanoTime() => System.Diagnostics.Stopwatch.GetTimestamp() * (1_000_000_000L / System.Diagnostics.Stopwatch.Frequency);
        /// <summary>
        /// Reads an environment variable, unlike Java, which reads system properties, so a key such
        /// as line.separator gives null here.
        /// </summary>
        public static string GetProperty(string key) => Environment.GetEnvironmentVariable(key);
        public static string LineSeparator() => "\n";
    }

    public static class Math
    {
        public static double Pow(double a, double b) => System.Math.Pow(a, b);
        // Java rounds half up: floor(x + 0.5).
        public static long Round(double a) => (long)System.Math.Floor(a + 0.5d);
        public static int Round(float a) => (int)System.Math.Floor(a + 0.5f);
        public static double Abs(double a) => System.Math.Abs(a);
        public static int Abs(int a) => System.Math.Abs(a);
        public static int Max(int a, int b) => System.Math.Max(a, b);
        public static int Min(int a, int b) => System.Math.Min(a, b);
        public static double Sqrt(double a) => System.Math.Sqrt(a);
    }

    public class Runtime : Object
    {
        static readonly Runtime atual = new Runtime();

        Runtime() { }

        public static Runtime GetRuntime() => atual;

        public long MaxMemory() => GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;
        public long TotalMemory() => GC.GetTotalMemory(false);
        public long FreeMemory() => System.Math.Max(0, MaxMemory() - TotalMemory());
        public int AvailableProcessors() => Environment.ProcessorCount;
    }
}
