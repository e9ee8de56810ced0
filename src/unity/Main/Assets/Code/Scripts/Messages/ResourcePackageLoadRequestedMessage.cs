/*
 * Bus message pairing a package name with the IResourcePackageOp object for the requested load, so
 * every receiver sees the same operation instance.
 */
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.BlackMirror.ResourceSystem;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Messages
{
    public class ResourcePackageLoadRequestedMessage : MessageBase
    {
		public readonly string PackageName;
		public readonly IResourcePackageOp Operation;

        public ResourcePackageLoadRequestedMessage(object sender, string packageName, IResourcePackageOp operation) : base(sender)
        {
            this.PackageName = packageName;
            this.Operation = operation;
        }
    }
}
