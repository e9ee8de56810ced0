/*
 * Handler type taking the sending IAnimationProvider and the new state name.
 */
namespace GalsaNia.Animations
{
    public delegate void VisualStateChangedHandler(IAnimationProvider sender, string newStateName);
}
