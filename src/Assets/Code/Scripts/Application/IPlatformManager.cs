/*
 * Contract exposing the platform toolkit's storage module, user manager and statistics manager.
 */
using GalsaNia.PlatformToolkit.Statistics;
using GalsaNia.PlatformToolkit.Storage;
using GalsaNia.PlatformToolkit.User;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Application
{
    public interface IPlatformManager
    {
        AbstractStorageModule Storage { get; }

        AbstractUserManager User { get; }

        AbstractStatisticsManager Statistics { get; }
    }
}
