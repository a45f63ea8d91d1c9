// Stand-in for the Android SDK (Mono.Android): Java.Lang.Runtime, reporting this process's memory limit.
using System;

namespace Java.Lang
{
    public class Runtime : Object
    {
        static readonly Runtime current = new Runtime();

        public static Runtime GetRuntime() { return current; }

        // An Android app's heap is capped well below the device's memory; 512 MiB is the large-heap ceiling.
        public long MaxMemory() { return Math.Min(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes, 512L * 1024 * 1024); }
    }
}
