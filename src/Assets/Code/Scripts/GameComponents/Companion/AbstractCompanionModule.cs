/*
 * Base class for companion behaviours that a CompanionBehaviourSet chooses between by Rating. Each
 * module records whether it is active and, while it is inactive, how long it has been idle since
 * its last activation. Subclasses supply Rating and may extend Update, Activate and Deactivate,
 * but must call the base versions so this bookkeeping and the set's active slot stay in step.
 */
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Messages;
using UnityEngine;
using GalsaNia.GameCoreLib.GameComponents;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.GameComponents.Companion
{
    public abstract class AbstractCompanionModule
    {

        public AbstractCompanionModule(CompanionBehaviourSet set, SceneObjectIdentifier subject)
        {
            _set = set;
            _subject = subject;
        }

        public string Name { get { return this.GetType().Name; } }

        public virtual IEnumerable<string> DebugInfo { get { yield break; } }

        public bool IsActive { get { return _active; } }

        public abstract float Rating { get; }

        public virtual void Update(float dt)
        {
            if (!_active)
            {
                // Idle time grows only while inactive and is reset by Activate, so it measures
                // time since this module was last switched on, not counting the active period.
                _lastActivation += dt;
            }
        }

        public virtual void Activate()
        {
            _active = true;
            _lastActivation = 0.0f;
        }

        public virtual void Deactivate()
        {
            _active = false;
            // Reports back to the owning set so it clears its active slot, which lets another
            // module be chosen on the set's next Update.
            _set.DeactivateModule(this);
        }


        protected float _lastActivation;
        protected bool _active;
        protected CompanionBehaviourSet _set;
        protected SceneObjectIdentifier _subject;

    }

}
