/*
 * Base for a platform toolkit that gives the game its input, storage, user and statistics modules
 * from one object. It also has an Update that the host calls to drive them.
 */
using GalsaNia.PlatformToolkit.Statistics;
using GalsaNia.PlatformToolkit.Storage;
using GalsaNia.PlatformToolkit.User;

namespace GalsaNia.PlatformToolkit
{
    public abstract class AbstractPlatformToolkit
    {
        public abstract AbstractInputManager Input { get; }

        public abstract AbstractStorageModule Storage { get; }

        public abstract AbstractUserManager User { get; }

        public abstract AbstractStatisticsManager Statistics { get; }

        public abstract void Update();
    }
}
