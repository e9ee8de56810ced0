/*
 * Takes a snapshot of an Animator's bool, float and int parameters on a stack and writes it back
 * later, either to the animator snapshotted last or to one passed in. Trigger parameters are left
 * out. Restore empties the stack, so each snapshot applies once until Store is called again. Log
 * prints the current values of the same three parameter types.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationControl
{
	public class AnimatorControllerParameterCache
	{

		private Animator _animator;
		private Stack<object> _cache = new Stack<object>();
		
		public void Log(Animator animator)
		{
			foreach(var item in animator.parameters)
			{
				switch(item.type)
				{
					case AnimatorControllerParameterType.Bool:
						Debug.Log(item.name + ": " + animator.GetBool(item.nameHash));
						break;
					case AnimatorControllerParameterType.Float:
						Debug.Log(item.name + ": " + animator.GetFloat(item.nameHash));
						break;
					case AnimatorControllerParameterType.Int:
						Debug.Log(item.name + ": " + animator.GetInteger(item.nameHash));
						break;
				}
			}
		}
		
		public void Store(Animator animator)
		{
			_animator = animator;
			_cache.Clear();
			foreach(var item in animator.parameters)
			{
				switch(item.type)
				{
					case AnimatorControllerParameterType.Bool:
						_cache.Push(animator.GetBool(item.nameHash));
						break;
					case AnimatorControllerParameterType.Float:
						_cache.Push(animator.GetFloat(item.nameHash));
						break;
					case AnimatorControllerParameterType.Int:
						_cache.Push(animator.GetInteger(item.nameHash));
						break;
					default:
						continue;
				}
				
				// Each parameter pushes its value, then its name hash, then its type, so Restore
				// pops the type first. For example, a float Speed of 0.5 pushes 0.5, its hash,
				// then Float.
				_cache.Push(item.nameHash);
				_cache.Push(item.type);
			}
		}
		
		public void Restore()
		{
			Restore(_animator);			
		}
		
		public void Restore(Animator animator)
		{
			// Pops three entries per parameter, restoring them in the reverse of their order in
			// animator.parameters.
			while(_cache.Count >= 3) 
			{
				var type = (AnimatorControllerParameterType)_cache.Pop();
				switch(type)
				{
					case AnimatorControllerParameterType.Bool:
						animator.SetBool((int)_cache.Pop(), (bool)_cache.Pop());
						break;
					case AnimatorControllerParameterType.Float:
						animator.SetFloat((int)_cache.Pop(), (float)_cache.Pop());
						break;
					case AnimatorControllerParameterType.Int:
						animator.SetInteger((int)_cache.Pop(), (int)_cache.Pop());
						break;
				}
			}
		}
		
	}
}
