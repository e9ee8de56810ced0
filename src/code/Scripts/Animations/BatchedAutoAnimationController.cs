using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.Animations
{
    public class BatchedAutoAnimationControllerUpdater : MonoBehaviour
    {
        /// <summary>
        /// instance of the batch manager
        /// </summary>
        private static BatchedAutoAnimationControllerUpdater _instance = null;

        /// <summary>
        /// list of attached items
        /// </summary>
        private List<AutoAnimationController> _items = new List<AutoAnimationController>();

        /// <summary>
        /// called every frame
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < _items.Count; i++)
            {
                if(_items[i].enabled)
                    _items[i].BatchedUpdate();
            }
        }

        /// <summary>
        /// destroy the singleton instance
        /// </summary>
        public void OnDestroy()
        {
            if (_instance == this) _instance = null;
            _items.Clear();
        }

        /// <summary>
        /// registers a new animation controller for batched update
        /// </summary>
        public static void Register(AutoAnimationController controller)
        {
            EnsureInstance();
            _instance._items.Add(controller);
        }

        /// <summary>
        /// unregisters an animation controller from batched updates
        /// </summary>
        public static void Unregister(AutoAnimationController controller)
        {
            if (_instance != null)
                _instance._items.Remove(controller);
        }

        private static void EnsureInstance()
        {
            if (_instance == null)
            {
                _instance = new GameObject("Batched AAC updater").AddComponent<BatchedAutoAnimationControllerUpdater>();
                DontDestroyOnLoad(_instance);
            }
        }
    }
}
