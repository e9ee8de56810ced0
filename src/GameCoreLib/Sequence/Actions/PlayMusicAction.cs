/*
 * Carries a music id, mixer name, priority, fade value and loop flag; it has no behavior of its
 * own.
 */
namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    public class PlayMusicAction : SeqAction
    {
        public int Priority { get; set; }

        public string MusicId { get; set; }

        public string MixerName { get; set; }

        public float Fade { get; set; }

        public bool Loop { get; set; }
    }
}
