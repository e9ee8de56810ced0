/*
 * Dispatches per-frame callbacks from a single MonoBehaviour that Unity drives. Callers register
 * an Action<float> under one of four update types and get a Guid token back. The token, or the
 * object a delegate is bound to, is later used to remove the callback. Update runs default
 * callbacks with deltaTime and then unscaled ones with unscaledDeltaTime. FixedUpdate and
 * LateUpdate run their own sets with fixedDeltaTime and deltaTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.GameCoreLib;
using UnityEngine;

namespace GalsaNia.BlackMirror
{
	public class GameUpdater : MonoBehaviour, IUpdateProvider
	{
	    /// <summary>
	    /// Callbacks are stored per update type, keyed by their token. Dictionary iteration order
	    /// is not a documented order, so callbacks should not count on running in registration
	    /// order.
	    /// </summary>
	    private Dictionary<Guid, Action<float>> _updatables = new Dictionary<Guid, Action<float>>();
        private Dictionary<Guid, Action<float>> _updatablesFixed = new Dictionary<Guid, Action<float>>();
	    private Dictionary<Guid, Action<float>> _updatablesLate = new Dictionary<Guid, Action<float>>();
	    private Dictionary<Guid, Action<float>> _updatablesUnscaled = new Dictionary<Guid, Action<float>>();

        public Guid RegisterUpdate(Action<float> callback, UpdateType type = UpdateType.Default, UpdatePriority priority = UpdatePriority.Default, bool updateInEditor = false )
        {
            var guid = Guid.NewGuid();

            switch (type)
            {
                case UpdateType.Default:
                    _updatables.Add(guid, callback);
                    break;
                case UpdateType.Fixed:
                    _updatablesFixed.Add(guid, callback);
                    break;
                case UpdateType.Late:
                    _updatablesLate.Add(guid, callback);
                    break;
                case UpdateType.Unscaled:
                    _updatablesUnscaled.Add(guid, callback);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("type");
            
            }

            return guid;
        }
        /// <summary>
        /// The token is removed from all four dictionaries, so the caller need not know its type.
        /// An unknown token does nothing.
        /// </summary>
        public void UnregisterUpdate(Guid token)
        {
            _updatables.Remove(token);
            _updatablesFixed.Remove(token);
            _updatablesLate.Remove(token);
            _updatablesUnscaled.Remove(token);
        }
        public void UnregisterAll(object target)
        {
            RemoveAll(target, _updatables);
            RemoveAll(target, _updatablesFixed);
            RemoveAll(target, _updatablesLate);
            RemoveAll(target, _updatablesUnscaled);
        }

        private void RemoveAll(object target, Dictionary<Guid, Action<float>> collection)
        {
            // Entries are matched by the delegate's Target, the instance it is bound to. The
            // matches are copied with ToArray first, because removing entries while enumerating
            // the dictionary would throw.
            foreach (var item in collection.Where(c => c.Value.Target == target).ToArray())
            {
                collection.Remove(item.Key);
            }
        }

        /// <summary>
        /// A shared snapshot buffer lets callbacks register or unregister during dispatch without
        /// breaking the loop. A callback removed mid-pass still runs in that pass, and one added
        /// mid-pass first runs on the next call.
        /// </summary>
        private List<Action<float>> _tmpList = new List<Action<float>>();

	    public void Update()
	    {
            _tmpList.Clear();
            _tmpList.AddRange(_updatables.Values);
	        for (int i = 0; i < _tmpList.Count; i++)
	        {
	            SafeExecuteCallback(_tmpList[i], Time.deltaTime);
	        }
            _tmpList.Clear();
	        _tmpList.AddRange(_updatablesUnscaled.Values);
            for (int i = 0; i < _tmpList.Count; i++)
	        {
                SafeExecuteCallback(_tmpList[i], Time.unscaledDeltaTime);
	        }
	    }
	    public void FixedUpdate()
	    {
            _tmpList.Clear();
            _tmpList.AddRange(_updatablesFixed.Values);
            for (int i = 0; i < _tmpList.Count; i++)
            {
                SafeExecuteCallback(_tmpList[i], Time.fixedDeltaTime);
            }
        }
        public void LateUpdate (){
            _tmpList.Clear();
            _tmpList.AddRange(_updatablesLate.Values);
            for (int i = 0; i < _tmpList.Count; i++)
            {
                SafeExecuteCallback(_tmpList[i], Time.deltaTime);
            }
	    }

	    /// <summary>
	    /// Each callback's exception is logged, and the remaining callbacks in the pass still run.
	    /// </summary>
	    private void SafeExecuteCallback(Action<float> callback, float dt)
	    {
	        try
	        {
	            callback(dt);
	        }
	        catch (Exception ex)
	        {
	            Debug.LogException(ex);
	        }
	    }
	}
}
