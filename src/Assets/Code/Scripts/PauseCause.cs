/*
 * Powers of two, so several causes combine in one value.
 */
using System;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts
{
    [Flags]
    public enum PauseCause
    {
        None = 0,
        Menu = 1,
        Notification = 2,
        Minigame = 4,
        Credits = 8,
        Snapshot = 16
    }
}
