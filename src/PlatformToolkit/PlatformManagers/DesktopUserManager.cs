/*
 * Desktop user module: the user is the system account name, switching is refused with a log line,
 * and rich presence is only logged.
 */
using System;
using GalsaNia.PlatformToolkit.User;

namespace GalsaNia.PlatformToolkit.PlatformManagers
{
    public class DesktopUserManager : AbstractUserManager
    {
        private readonly IPlatformControl _control;
        private string _richPresence;

        public DesktopUserManager(IPlatformControl control)
        {
            _control = control;
        }

        // the desktop user is the one logged in to the system, who doesn't change while the game runs
        public override event Action UserDisplayChanged
        {
            // Handlers are dropped, so the event never fires.
            add { }
            remove { }
        }

        public override bool CanSwitchUser
        {
            get { return false; }
        }

        public override string GetUserName()
        {
            // The name of the account running the game process.
            return System.Environment.UserName;
        }

        public override void SwitchUser()
        {
            _control.Log("Switching the user is not possible on the desktop");
        }

        public override void SetRichPresence(string presence)
        {
            // Setting the same presence again is skipped, so a repeated presence is logged once.
            if (presence == _richPresence)
            {
                return;
            }

            _richPresence = presence;
            _control.Log("Rich presence: " + presence);
        }
    }
}
