/*
 * Drives the vision system from a sequence and finishes entirely within Start.
 */
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;

namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    // Preview makes the vision current, Start makes it current and starts it, Stop ends the current one.
    public class VisionAction : SeqAction
    {
        public AssetRef<IVisionComponent> Vision { get; set; }

        public VisionMode Mode { get; set; }

        protected override void Start()
        {
            var visions = ServiceLocator.GetService<IVisionSystem>();
            // Stop ignores the Vision property.
            if (Mode == VisionMode.Stop)
            {
                visions.StopVision();
            }
            else
            {
                // PreviewVision is called only when the vision differs from the current one, so a
                // Start after a Preview of the same vision doesn't preview it again.
                if (visions.CurrentVision != Vision.Component)
                {
                    visions.PreviewVision(Vision.Component);
                }
                if (Mode == VisionMode.Start)
                {
                    visions.StartVision();
                }
            }
            // The action is done at once in every mode; it doesn't wait for the vision.
            Done = true;
        }
    }
}
