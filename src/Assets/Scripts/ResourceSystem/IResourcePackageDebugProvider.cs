/*
 * Debug contract for reading AssetBundleData of one named package or of all loaded packages.
 */
using System.Collections.Generic;

namespace GalsaNia.BlackMirror.ResourceSystem {
	public interface IResourcePackageDebugProvider {
		AssetBundleData GetPackageData (string name);
		IEnumerable<AssetBundleData> GetLoadedPackages ();
	}
}
