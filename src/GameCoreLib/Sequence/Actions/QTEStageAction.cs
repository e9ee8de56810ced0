/*
 * Asks the IQTESystem service to start stage StageId, then is done within the same Start call.
 */
using GalsaNia.GameCoreLib.GameComponents;

namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    public class QTEStageAction : SeqAction
    {
        public string StageId { get; set; }

        protected override void Start()
        {
            ServiceLocator.GetService<IQTESystem>().StartStage(StageId);
            Done = true;
        }
    }
}
