/*
 * Shows a QTE stage of a given type, then shows that stage finished with its result.
 */
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;

namespace GalsaNia.GameCoreLib.Views
{
    public interface IQTEStageView
    {
        void ShowQTEStage(QTEType type, IQTEStageComponent stage);

        void FinishQTEStage(IQTEStageComponent stage, QTEResult result);
    }
}
