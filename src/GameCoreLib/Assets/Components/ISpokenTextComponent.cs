/*
 * A text component that also names its speaker and can be checked for a type.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface ISpokenTextComponent : ITextComponent
    {
        AssetRef<ISpeakerComponent> Speaker { get; }

        bool HasType(string type);
    }
}
