using System;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util
{
    [Serializable]
    public class ListConfig
    {
        // the widgets of the list are created from the prefab under the layout group
        public LayoutGroup LayoutGroup;
        public GameObject Prefab;
    }
}
