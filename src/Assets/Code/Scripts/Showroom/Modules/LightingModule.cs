/*
 * Switches between the showroom's preset light rigs and keeps the active one centred on the
 * selected object, turned about the vertical axis by a slider angle. SetLightingSet turns the old
 * rig off and the new one on, so this module leaves only the most recently chosen rig active.
 */
using System.Linq;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Showroom
{
    using UnityEngine;
    /// <summary>
    /// Lighting Module of Showroom
    /// </summary>
    internal class LightingModule : AbstractShowroomModule
    {
        private ShowroomBehaviour.LightingSetEntry _currentSet;
        private float _rotation;

        public LightingModule(ShowroomBehaviour showroom) : base(showroom)
        {
            // Activates the first preset right away; an empty LightingSet makes First throw.
            SetLightingSet(Showroom.LightingSet.First());
        }

        public override string Name { get { return "Lighting"; } }
        public override string Description
        {
            get
            {
                return "The Lighting set can be changed by selecting one of the presets\n" +
                       "The light can then be rotated around the selected model";
            }
        }

        public override void LayoutGui()
        {
            base.LayoutGui();
            foreach (var set in Showroom.LightingSet)
            {
                if (GUILayout.Button(set.Name))
                {
                    SetLightingSet(set);
                }
            }
            _rotation = LabelSlider(_rotation, 0, 360, "Rotation:", 100);
        }

        public override void Update()
        {
            base.Update();
            // Without a rig or a selection, the rig stays where it was.
            if (_currentSet != null && _currentSet.LightRig != null && Showroom.SelectedObject != null)
            {
                _currentSet.LightRig.transform.position = Showroom.SelectedObject.transform.position;
                _currentSet.LightRig.transform.rotation = Quaternion.Euler(0, _rotation, 0);
            }
        }

        private void SetLightingSet(ShowroomBehaviour.LightingSetEntry set)
        {
            // Both checks tolerate presets without a rig, which are selected without activating
            // anything.
            if (_currentSet != null && _currentSet.LightRig != null)
            {
                _currentSet.LightRig.SetActive(false);
            }
            _currentSet = set;
            if (_currentSet != null && _currentSet.LightRig != null)
            {
                _currentSet.LightRig.SetActive(true);
            }
        }
    }
}
