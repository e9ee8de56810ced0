/*
 * Gives a speaker's actor names as stored in the owner's properties, or empty when unset.
 */
namespace GalsaNia.GameCoreLib.Assets.Components
{
    public class SpeakerComponent : AssetComponent, ISpeakerComponent
    {
        public string ActorNames
        {
            get { return Get("ActorNames", string.Empty); }
        }
    }
}
