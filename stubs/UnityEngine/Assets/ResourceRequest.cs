// Stand-in for the Unity engine: ResourceRequest, a Resources load that finishes on the next frame.
using System;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        private readonly string _path;
        private readonly Type _type;
        private bool _loaded;
        private Object _asset;

        internal ResourceRequest(string path, Type type)
        {
            _path = path;
            _type = type;
        }

        // Reading the asset before the request is done loads it at once, as Unity does.
        public Object asset
        {
            get
            {
                Load();
                return _asset;
            }
        }

        internal override void Complete()
        {
            Load();
            base.Complete();
        }

        private void Load()
        {
            if (!_loaded)
            {
                _loaded = true;
                _asset = Resources.Load(_path, _type);
            }
        }
    }
}
