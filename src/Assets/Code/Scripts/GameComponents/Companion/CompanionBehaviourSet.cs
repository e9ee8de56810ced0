/*
 * Holds the behaviour modules of one companion and keeps at most one of them active. Each Update
 * ticks every module, then scans the modules in insertion order and activates the first whose
 * Rating is at least 1. A module ends itself through Deactivate, which calls back into
 * DeactivateModule to free the slot.
 */
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.GameComponents.Companion
{
    public class CompanionBehaviourSet
    {

        public CompanionBehaviourSet(SceneObjectIdentifier ident)
        {
            _identifier = ident;
        }

        public SceneObjectIdentifier Identifier { get { return _identifier; } }

        public IEnumerable<AbstractCompanionModule> Modules { 
            get 
            { 
                return _modules; 
            } 
        }

        public float LastActivationTime { get { return _lastActivationTime; } }

        public void AddModule(AbstractCompanionModule module)
        {
            _modules.Add(module);
        }

        public void Update(float dt)
        {
            _modules.ForEach(mod => mod.Update(dt));

            // The scan stops at the active module, so only modules added before it can preempt it,
            // and the active module is never re-activated by its own rating.
            foreach (var module in _modules)
            {
                if (module == _activeModule)
                    break;

                if (module.Rating >= 1.0f)
                {
                    ActivateModule(module);
                    break;
                }
            }

            // Time since any module of this set was last activated; ActivateModule resets it to
            // zero.
            _lastActivationTime += dt;
        }

        public void ActivateModule(AbstractCompanionModule module)
        {
            // Deactivating the previous module calls back into DeactivateModule and clears
            // _activeModule, which is then overwritten below.
            if (_activeModule != null && _activeModule != module) 
            {
                _activeModule.Deactivate();
            }

            module.Activate();
            _activeModule = module;
            _lastActivationTime = 0.0f;
        }

        public void DeactivateModule(AbstractCompanionModule module)
        {
            // The slot is cleared whatever module is passed in.
            _activeModule = null;
        }

        /// <summary>
        /// Only the active module is stopped, and its Deactivate clears the slot through
        /// DeactivateModule.
        /// </summary>
        internal void DeactivateAll()
        {
            if(_activeModule != null)
            {
                _activeModule.Deactivate();
            }
        }

        private SceneObjectIdentifier _identifier;
        private List<AbstractCompanionModule> _modules = new List<AbstractCompanionModule>();
        private float _lastActivationTime;
        private AbstractCompanionModule _activeModule;

    }

}
