// Stand-in for the Unity engine: Screen, a fixed-size window that renders nothing.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }

        public int refreshRate { get; set; }

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }

    public static class Screen
    {
        private static readonly Resolution Native = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        private static Resolution _current = Native;

        public static int width
        {
            get { return _current.width; }
        }

        public static int height
        {
            get { return _current.height; }
        }

        public static bool fullScreen { get; set; }

        public static Resolution currentResolution
        {
            get { return _current; }
        }

        public static Resolution[] resolutions
        {
            get
            {
                // Always these two sizes in this stub; Unity lists the modes the monitor supports.
                return new[]
                {
                    new Resolution { width = 1280, height = 720, refreshRate = 60 },
                    new Resolution { width = 1920, height = 1080, refreshRate = 60 }
                };
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            // The new size shows in width and height at once here; Unity switches resolution only
            // when the current frame is finished.
            _current = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate };
            fullScreen = fullscreen;
        }

        // A new player starts in the native resolution.
        internal static void Reset()
        {
            _current = Native;
        }
    }
}
