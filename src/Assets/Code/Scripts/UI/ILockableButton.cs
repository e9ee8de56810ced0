/*
 * Contract for a list that selects and clicks a LockableButton.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI
{
    public interface ILockableButtonList
    {
        void SetSelectedButton(LockableButton button);
        void ClickOnSelectedButton(LockableButton button);
    }
}
