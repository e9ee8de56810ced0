/*
 * Replaces chosen material slots on this object's renderer when the event triggers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Util.ConditionalBehaviours
{
    [RequireComponent(typeof(Renderer))]
    public class ChangeMaterialBehaviour : AbstractConditionalBehaviour
    {
        [Serializable]
        public class MaterialReplacements
        {
            public int Index;
            public Material Material;
        }

        public List<MaterialReplacements> Materials;

        protected override void OnEventTriggered(object sender, EventArgs e)
        {
            var r = GetComponent<Renderer>();
            if (r == null)
            {
                return;
            }

            // Unity returns a copy of the array here, so edits take effect only when it is
            // assigned back below. Later entries with the same Index overwrite earlier ones.
            var mats = r.sharedMaterials;
            foreach (MaterialReplacements rep in Materials)
            {
                mats[rep.Index] = rep.Material;
            }
            r.sharedMaterials = mats;
        }
    }
}
