/*
 * Sequence action that starts music through the service locator's sound manager, then runs the
 * base start.
 */
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Sequence.Actions;

namespace GalsaNia.Audio
{
    public class UnityPlayMusicAction : PlayMusicAction
    {
        protected override void Start()
        {
            ServiceLocator.Instance.GetService<ISoundManager>().PlayMusic(Priority, MusicId, MixerName, Fade, Loop);
            
            base.Start();
        }
    }
}
