using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Views;

namespace GalsaNia.GameCoreLib.GameComponents
{
    // Shows a QTE stage with the type its asset holds, and hands its result to the stage's logic as the event
    // "stage.Success" or "stage.Fail".
    public class DefaultQTESystem : IQTESystem
    {
        private readonly AssetPool _pool;

        public DefaultQTESystem(AssetPool pool)
        {
            _pool = pool;
        }

        public void StartStage(string stageId)
        {
            var stage = _pool.GetComponentById<IQTEStageComponent>(stageId);
            ServiceLocator.GetService<IQTEStageView>().ShowQTEStage(stage.Type, stage);
        }

        public void FinishStage(string stageId, QTEResult result)
        {
            var stage = _pool.GetAssetById(stageId);
            if (stage == null || stage.Logic.Component == null)
            {
                Logger.Log("QTE stage '" + stageId + "' has no logic for its result " + result);
                return;
            }
            stage.Logic.Component.SendEvent("stage." + result, stageId);
        }
    }
}
