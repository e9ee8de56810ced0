/*
 * Abstract user contract: get the user name, report whether switching is possible, switch user,
 * set a presence string, and raise UserDisplayChanged.
 */
using System;

namespace GalsaNia.PlatformToolkit.User
{
    public abstract class AbstractUserManager
    {
        public abstract event Action UserDisplayChanged;

        public abstract bool CanSwitchUser { get; }

        public abstract string GetUserName();

        public abstract void SwitchUser();

        public abstract void SetRichPresence(string presence);
    }
}
