using GalsaNia.Animations;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationSystem.Events
{
    public class AnimationEvent
    {
        public AnimationEvent()
        {
        }

        public int EventId { get; set; }
        /// <summary>
        /// The entity that contains the event in its properties 
        /// </summary>
        public Entity EventEntity { get; set; }

        /// <summary>
        /// The event time in normalized units relative to the current animation clip
        /// </summary>
        public float NormalizedTime { get; set; }
        public string Type { get; set; }
    }
}
