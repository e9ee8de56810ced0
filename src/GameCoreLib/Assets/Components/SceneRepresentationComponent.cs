/*
 * Persists a scene object's visual state, visibility, sub-object visibility, position and rotation
 * as text in the owner's properties, so they live with the asset's other properties. Floats are
 * written in round-trip form and read with the invariant culture. Each axis is stored under its
 * own key, which is why the getters check a single key to decide whether a value was stored.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public class SceneRepresentationComponent : AssetComponent, ISceneRepresentationComponent
    {
        public string PackageName
        {
            get { return Get("PackageName", string.Empty); }
        }

        public string PrefabName
        {
            get { return Get("PrefabName", string.Empty); }
        }

        public string AnimationActorNames
        {
            get { return Get("AnimationActorNames", string.Empty); }
        }

        public string VisualState
        {
            get { return Get("VisualState", string.Empty); }
            // Setting null removes the property, after which the getter returns an empty string.
            set { Set("VisualState", value); }
        }

        public bool Visible
        {
            // Visible unless the property is stored and parses as false.
            get { return IsVisible(true); }
            set { SetBool("Visible", value); }
        }

        public bool IsVisible(bool defaultValue)
        {
            return GetBool("Visible", defaultValue);
        }

        public bool IsSubObjectVisible(string name, bool defaultValue)
        {
            // For example, the name Door uses the key SubObject.Door.Visible.
            return GetBool("SubObject." + name + ".Visible", defaultValue);
        }

        public void SetSubObjectVisible(string name, bool visible)
        {
            SetBool("SubObject." + name + ".Visible", visible);
        }

        // False while no position was stored.
        public bool GetPosition(out float x, out float y, out float z)
        {
            x = GetFloat("Position.X");
            y = GetFloat("Position.Y");
            z = GetFloat("Position.Z");
            // Presence depends on X alone; a missing Y or Z still reads as 0.
            return Owner.Properties.Has("Position.X");
        }

        public void SetPosition(float x, float y, float z)
        {
            SetFloat("Position.X", x);
            SetFloat("Position.Y", y);
            SetFloat("Position.Z", z);
        }

        public bool GetRotation(out float x, out float y, out float z, out float w)
        {
            x = GetFloat("Rotation.X");
            y = GetFloat("Rotation.Y");
            z = GetFloat("Rotation.Z");
            // W defaults to 1, so an unset rotation reads as (0, 0, 0, 1).
            w = GetFloat("Rotation.W", 1f);
            // Presence depends on W alone, whereas GetPosition checks X.
            return Owner.Properties.Has("Rotation.W");
        }

        public void SetRotation(float x, float y, float z, float w)
        {
            SetFloat("Rotation.X", x);
            SetFloat("Rotation.Y", y);
            SetFloat("Rotation.Z", z);
            // W is the key that GetRotation checks for presence.
            SetFloat("Rotation.W", w);
        }
    }
}
