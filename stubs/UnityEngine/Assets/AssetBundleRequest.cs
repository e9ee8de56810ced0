// Stand-in for the Unity engine: AssetBundleRequest, a bundle load that finishes on the next frame.
using System;

namespace UnityEngine
{
    public class AssetBundleRequest : AsyncOperation
    {
        private readonly Func<Object[]> _load;
        private Object[] _assets;

        internal AssetBundleRequest(Func<Object[]> load)
        {
            _load = load;
        }

        // Reading the result before the request is done loads it at once, as Unity does.
        public Object asset
        {
            get { return allAssets.Length > 0 ? allAssets[0] : null; }
        }

        public Object[] allAssets
        {
            get
            {
                if (_assets == null)
                {
                    _assets = _load();
                }
                return _assets;
            }
        }

        internal override void Complete()
        {
            if (_assets == null)
            {
                _assets = _load();
            }
            base.Complete();
        }
    }
}
