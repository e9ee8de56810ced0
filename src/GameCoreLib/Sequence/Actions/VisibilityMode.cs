/*
 * Visibility values carried by VisibilityAction and SubVisibilityAction.
 */
namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    public enum VisibilityMode
    {
        Show,
        Hide
    }
}
