// Part of the Unity engine stand-in: UnityEngine.Profiling.Profiler: memory figures from the .NET runtime.
using System;

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static int maxNumberOfSamplesPerFrame { get; set; }

        /// <summary>In bytes; the engine's own share of an object is not known here (0).</summary>
        public static int GetRuntimeMemorySize(Object o)
        {
            return 0;
        }

        public static long GetMonoUsedSize()
        {
            return GC.GetTotalMemory(false);
        }

        public static long GetMonoHeapSize()
        {
            return GC.GetGCMemoryInfo().HeapSizeBytes;
        }
    }
}
