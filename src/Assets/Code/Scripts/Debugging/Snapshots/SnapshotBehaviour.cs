/*
 * Lets the user take a debug snapshot with F12 or F9 and then label it. The key press creates the
 * snapshot, keeps its token and pauses time with the snapshot cause. OnGUI then shows a focused
 * text field, and on Return it attaches the typed text to that snapshot, clears the state and
 * resumes time with the same cause.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Debugging;
using GalsaNia.BlackMirror.Assets.Code.Util;
using UnityEngine;
using GalsaNia.GameCoreLib;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Debugging.Snapshots
{
    public class SnapshotBehaviour : MonoBehaviour
    {
        private string _currentSnapshotToken;

        private string _currentSnapshotDescription = string.Empty;
        private int _snapshotUiDelay;

        public void Update()
        {
            if(UnityEngine.Input.GetKeyDown(KeyCode.F12) || UnityEngine.Input.GetKeyDown(KeyCode.F9))
            {
                _currentSnapshotToken = DebugUtil.CreateSnapshot();
                ServiceLocator.Instance.GetService<ITimeScaleManager>().Pause(PauseCause.Snapshot);
            }
        }

        public void OnGUI()
        {
            if (!string.IsNullOrEmpty(_currentSnapshotToken))
            {
                // While a snapshot is pending, the counter rises once per OnGUI call. Calls one to
                // six raise it from 0 to 6, so the field is first drawn on the seventh call.
                if (_snapshotUiDelay > 5)
                {
                    GUI.SetNextControlName("content");
                    _currentSnapshotDescription = GUI.TextField(new Rect(Screen.width / 2f - 300f, Screen.height / 2f - 10f, 700, 20), _currentSnapshotDescription);
                    GUI.FocusControl("content");
                    // Return commits the text, and the counter is reset so the next snapshot waits
                    // again.
                    if (Event.current.keyCode == KeyCode.Return)
                    {
                        DebugUtil.AddSnapshotMetadata(_currentSnapshotToken, _currentSnapshotDescription);
                        _currentSnapshotToken = null;
                        _currentSnapshotDescription = string.Empty;
                        _snapshotUiDelay = 0;
                        ServiceLocator.Instance.GetService<ITimeScaleManager>().Resume(PauseCause.Snapshot);
                    }
                }
                else
                {
                    _snapshotUiDelay++;
                }
            }
        }
    }
}
