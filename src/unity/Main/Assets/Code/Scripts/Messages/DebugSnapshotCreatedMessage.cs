/*
 * Bus message carrying the directory path of a newly created debug snapshot, plus its sender.
 */
using GalsaNia.GameCoreLib.Messages;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Messages
{
    public class DebugSnapshotCreatedMessage : MessageBase
    {
        public readonly string TargetDir;

        public DebugSnapshotCreatedMessage(object sender, string dir) : base(sender)
        {
            this.TargetDir = dir;
        }
    }
}
