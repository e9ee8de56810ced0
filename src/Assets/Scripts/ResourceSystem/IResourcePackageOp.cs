/*
 * Contract for a package operation that collects actions through AddPostAction.
 */
using System;

namespace GalsaNia.BlackMirror.ResourceSystem {
	public interface IResourcePackageOp {
		void AddPostAction (Action action);
	}
}
