/*
 * Lets code without a MonoBehaviour start Unity coroutines on this component.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts;
using GalsaNia.BlackMirror.Util;
using System.Collections;
using UnityEngine;


namespace GalsaNia.BlackMirror.Assets.Code.Scripts
{
	public class CoroutineRoot : MonoBehaviour, ICoroutineRoot
	{
		public Coroutine RunAsync(IEnumerator routine)
		{
			return StartCoroutine ( routine);
		}
	}

}
