/*
 * Contract that maps a QTEStageDifficulty to the settings object for each of three QTE kinds:
 * button mash, single press and circle.
 */
using GalsaNia.GameCoreLib.GameComponents;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI {
	public interface IQTEDifficultySettingsProvider {

        QTEButtonMashDifficultySetting GetQTEButtonMashDifficultySetting (QTEStageDifficulty difficulty);

        QTESinglePressDifficultySetting GetQTESinglePressDifficultySetting (QTEStageDifficulty difficulty);

        QTECircleDifficultySetting GetQTECircleDifficultySetting (QTEStageDifficulty difficulty);

    }
}
