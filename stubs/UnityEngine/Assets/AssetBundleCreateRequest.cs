// Stand-in for the Unity engine: AssetBundleCreateRequest, a bundle opened on the next frame.
namespace UnityEngine
{
    public class AssetBundleCreateRequest : AsyncOperation
    {
        private readonly string _path;
        private bool _loaded;
        private AssetBundle _assetBundle;

        internal AssetBundleCreateRequest(string path)
        {
            _path = path;
        }

        // Reading the bundle before the request is done opens it at once, as Unity does.
        public AssetBundle assetBundle
        {
            get
            {
                Load();
                return _assetBundle;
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
                _assetBundle = AssetBundle.LoadFromFile(_path);
            }
        }
    }
}
