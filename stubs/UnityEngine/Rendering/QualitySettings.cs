// Stand-in for the Unity engine: QualitySettings and ShadowResolution, the quality settings, kept and read back; they start as Unity's highest quality level has them.
namespace UnityEngine
{
    public enum ShadowResolution
    {
        Low = 0,
        Medium = 1,
        High = 2,
        VeryHigh = 3
    }

    public static class QualitySettings
    {
        private static ShadowResolution _shadowResolution = ShadowResolution.VeryHigh;
        private static float _shadowDistance = 150f;
        private static int _vSyncCount = 1;
        private static int _asyncUploadTimeSlice = 2;

        public static ShadowResolution shadowResolution
        {
            get { return _shadowResolution; }
            set { _shadowResolution = value; }
        }

        public static float shadowDistance
        {
            get { return _shadowDistance; }
            set { _shadowDistance = value; }
        }

        public static int vSyncCount
        {
            get { return _vSyncCount; }
            set { _vSyncCount = value; }
        }

        // Milliseconds a frame may spend uploading textures and meshes loaded in the background.
        public static int asyncUploadTimeSlice
        {
            get { return _asyncUploadTimeSlice; }
            // Kept as given, while Unity holds this between 1 and 33 milliseconds.
            set { _asyncUploadTimeSlice = value; }
        }
    }
}
