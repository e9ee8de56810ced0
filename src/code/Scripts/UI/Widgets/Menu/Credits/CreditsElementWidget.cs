/*
 * Credits entry whose Text property reads and writes Label's text directly, so Label must be
 * assigned before Text is used.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets
{
    public class CreditsElementWidget : MonoBehaviour
    {
        public Text Label;
        public LayoutGroup Content;

        public string Text { get { return Label.text; } set { Label.text = value; } }
    }
}
