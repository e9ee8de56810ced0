// Stand-in for the Unity engine: RectOffset, a padding or margin; nothing here reads its offsets.
using System;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public RectOffset()
        {
        }
    }
}
