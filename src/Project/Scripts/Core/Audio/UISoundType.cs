/*
 * Names the UI sound kinds passed to ISoundManager.PlayUISound.
 */
namespace GalsaNia.Audio
{
	public enum UISoundType
	{
		ClickDefault,
		ClickSwitch,
		ClickConfirm,
		ClickAbort,
		ClickBack,
		BackToPlay,
		Select,
		OpenMenu,
		CloseMenu,
		DiaryUpdated,
		ItemAdded,
		PhotoPieceFound,
		QuestlogUpdated
	}
}
