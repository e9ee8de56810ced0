using System;
using System.Diagnostics;
using UnityEngine;

namespace BlackMirror.Tests
{
    // Runs the engine stand-in's frames for the tests.
    public static class Frames
    {
        public static void Run(int count)
        {
            for (var i = 0; i < count; i++)
            {
                // A fixed step of 1/60 s per frame, however long the frame really takes.
                PlayerLoop.RunFrame(1f / 60f);
            }
        }

        // The key goes down for a frame and up for the next.
        public static void Press(KeyCode key)
        {
            // Down and up in separate frames, so both the key-down and the key-up edge are seen.
            UnityEngine.Input.SetKey(key, true);
            Run(1);
            UnityEngine.Input.SetKey(key, false);
            Run(1);
        }

        // Runs frames until the condition holds; fails after a few seconds of real time.
        public static void Until(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                // Counted in real time, so waits on work from other threads are bounded too.
                if (clock.Elapsed.TotalSeconds > 10)
                {
                    throw new TimeoutException("condition not met");
                }
                PlayerLoop.RunFrame(1f / 60f);
                // Leaves time to worker threads between frames.
                System.Threading.Thread.Sleep(1);
            }
        }
    }
}
