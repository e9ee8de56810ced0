/*
 * Per-frame callbacks: RegisterUpdate returns a token for UnregisterUpdate; GameCoreRoot hooks the
 * job system's Update into it.
 */
using System;

namespace GalsaNia.GameCoreLib
{
    public interface IUpdateProvider
    {
        Guid RegisterUpdate(Action<float> callback, UpdateType type = UpdateType.Default, UpdatePriority priority = UpdatePriority.Default, bool updateInEditor = false);

        void UnregisterUpdate(Guid token);

        void UnregisterAll(object target);
    }
}
