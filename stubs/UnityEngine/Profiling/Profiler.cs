// Stand-in for the Unity engine: Profiler, the memory figures, taken from the process and the garbage collector.
using System;
using System.Diagnostics;

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        // An estimate of the memory the object's data takes: pixels, text bytes, 16-bit samples.
        public static int GetRuntimeMemorySize(Object o)
        {
            long bytes = 0;
            var texture = o as Texture;
            var textAsset = o as TextAsset;
            var clip = o as AudioClip;
            if (texture != null)
            {
                bytes = (long)texture.width * texture.height * 4;
            }
            else if (textAsset != null)
            {
                bytes = textAsset.bytes.Length;
            }
            else if (clip != null)
            {
                bytes = (long)clip.samples * 2;
            }
            // Any other kind of object gives 0 here, while Unity reports the native memory that
            // every object uses.
            return (int)Math.Min(bytes, int.MaxValue);
        }

        public static uint GetMonoUsedSize()
        {
            return Clamp(GC.GetTotalMemory(false));
        }

        public static uint GetMonoHeapSize()
        {
            return Clamp(Math.Max(GC.GetGCMemoryInfo().TotalCommittedBytes, GC.GetTotalMemory(false)));
        }

        public static uint GetTotalAllocatedMemory()
        {
            using (var process = Process.GetCurrentProcess())
            {
                // The process's working set stands in for Unity's native allocations here, so the
                // figure also counts the memory of the runtime and its libraries.
                return Clamp(process.WorkingSet64);
            }
        }

        public static uint GetTotalReservedMemory()
        {
            using (var process = Process.GetCurrentProcess())
            {
                return Clamp(Math.Max(process.PrivateMemorySize64, process.WorkingSet64));
            }
        }

        public static uint GetTotalUnusedReservedMemory()
        {
            using (var process = Process.GetCurrentProcess())
            {
                return Clamp(Math.Max(process.PrivateMemorySize64, process.WorkingSet64) - process.WorkingSet64);
            }
        }

        // Nothing here has a separate allocator for short-lived memory.
        public static uint GetTempAllocatorSize()
        {
            return 0;
        }

        private static uint Clamp(long bytes)
        {
            return (uint)Math.Max(0L, Math.Min(bytes, uint.MaxValue));
        }
    }
}
