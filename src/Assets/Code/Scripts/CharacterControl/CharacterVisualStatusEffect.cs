/*
 * Visual status effects for a character, with None as the zero value.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl
{
    public enum CharacterVisualStatusEffect
    {
        None,
        Animation,
        PivotL,
        PivotR
    }
}
