/*
 * Contract for a menu header that sets its HeaderType, locks, refreshes available screens and
 * blurs or unblurs.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI {

    public interface IMenuHeader {

        void SetMenuHeaderType(HeaderType type);
        void SetLocked(bool locked);
        void UpdateAvailableScreens();

        void Blur(bool onlyBackground);
        void Unblur();
    }

}
