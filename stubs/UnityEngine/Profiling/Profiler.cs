// Stand-in for UnityEngine.Profiling.Profiler: allocated memory as the .NET garbage collector counts it.
using System;

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetTotalAllocatedMemory() => GC.GetTotalMemory(false);
    }
}
