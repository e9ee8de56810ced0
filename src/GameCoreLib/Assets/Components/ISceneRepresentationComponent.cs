/*
 * A scene object's representation: its animation actor names and settable visual state, the
 * visibility of the object and of named sub-objects with defaults from the caller, and a position
 * and rotation read through out parameters with a bool result.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public interface ISceneRepresentationComponent : IAssetRepresentationComponent
    {
        string AnimationActorNames { get; }

        string VisualState { get; set; }

        bool Visible { get; set; }

        bool IsVisible(bool defaultValue);

        bool IsSubObjectVisible(string name, bool defaultValue);

        void SetSubObjectVisible(string name, bool visible);

        bool GetPosition(out float x, out float y, out float z);

        void SetPosition(float x, float y, float z);

        bool GetRotation(out float x, out float y, out float z, out float w);

        void SetRotation(float x, float y, float z, float w);
    }
}
