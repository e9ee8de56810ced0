/*
 * Adds a "Showroom" entry to the debug menu whose single Launch option loads the showroom scene
 * and starts the showroom state. After one launch, the option is hidden.
 */
using Assets.Code.Scripts.DebugView;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.StateHandler;
using UnityEngine.SceneManagement;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Showroom
{
    public class ShowroomDebugMode : AbstractOptionsDebugMode
    {
        private bool _launched;

        public override string Description
        {
            get { return "Showroom Launcher"; }
        }

        public override string Name
        {
            get { return "Showroom"; }
        }

        public override int Priority
        {
            get { return 100; }
        }

        protected override void FillOptions(OptionsCollection options)
        {
            // Offered only until the first launch.
            if(!_launched)
                options.AddOption("Launch", LaunchShowroom);
        }

        private void LaunchShowroom()
        {
            SceneManager.LoadScene("showroom");
            ShowRoomStateHandler.StartShowRoom();
            _launched = true;
            // Rebuilding after setting the flag removes the Launch option from the list.
            RebuildOptions();
        }
    }
}
