// Stand-in for Post-Processing Stack v1: PostProcessingModel, an effect's switch.
using System;

namespace UnityEngine.PostProcessing
{
    [Serializable]
    public abstract class PostProcessingModel
    {
        [SerializeField]
        private bool _enabled;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }
    }
}
