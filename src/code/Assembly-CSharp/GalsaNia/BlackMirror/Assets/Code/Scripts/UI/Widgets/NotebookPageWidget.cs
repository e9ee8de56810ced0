/*
 * Attaches a plain chapter number to a UI object, with no behavior.
 */
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets
{
    public class NotebookPageWidget : MonoBehaviour
    {
        public int Chapter;
    }
}
