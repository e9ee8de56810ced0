/*
 * Kinds of popup passed to IIngamePopupView.ShowIngamePopup.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets {
    public enum IngamePopupType
    {
        ItemAdded,
        DiaryUpdated,
        QuestlogUpdated,
        PhotoPieceFound
    }

}
