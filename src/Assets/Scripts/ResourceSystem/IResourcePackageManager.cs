/*
 * Contract for loading resource packages and scenes by name, extending IInitializable and exposing
 * a ResourceManifest. Packages and scenes each have a Request call returning an IAsyncOp, a
 * Release call taking the same name and optional requester, and a loaded check. Assets are read
 * from a package by name or by an optional filter, or globally by name.
 */
using System;
using System.Collections.Generic;
using GalsaNia.GameCoreLib;
using UnityEngine;

namespace GalsaNia.BlackMirror.ResourceSystem {
	public interface IResourcePackageManager : IInitializable {
		ResourceManifest Manifest { get; }

		IAsyncOp RequestPackage (string name, string requester = null);

		void ReleasePackage (string name, string requester = null);

		bool IsPackageLoaded (string name);

		T GetAsset<T> (string packageName, string resourceName) where T : UnityEngine.Object;
		
		IEnumerable<T> GetAssets<T> (string packageName, Func<T, bool> where = null) where T : UnityEngine.Object;

		T GetGlobalAsset<T> (string name) where T : UnityEngine.Object;

		IAsyncOp RequestScene (string name, string requester = null);

		void ReleaseScene (string name, string requester = null);

		bool IsSceneLoaded (string name);

		bool SceneExists (string name);
	}
}
