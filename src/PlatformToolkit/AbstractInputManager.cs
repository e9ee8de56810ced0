/*
 * Base for platform input managers; each reports whether a controller is selected.
 */
namespace GalsaNia.PlatformToolkit
{
    public abstract class AbstractInputManager
    {
        public abstract bool HasSelectedController { get; }
    }
}
