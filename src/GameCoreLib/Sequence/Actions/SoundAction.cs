namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    // Plays a sound; synchronized, it follows the sequence's time (from the action's start with UseSyncronizeOffset).
    public class SoundAction : SeqAction
    {
        public string SoundId { get; set; }

        public string PresetName { get; set; }

        public string MixerName { get; set; }

        public bool SyncronizeSequenceTime { get; set; }

        public bool UseSyncronizeOffset { get; set; }
    }
}
