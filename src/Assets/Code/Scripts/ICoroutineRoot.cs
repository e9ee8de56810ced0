/*
 * Starts a Unity coroutine from an enumerator; the handle can be yielded.
 */
using System.Collections;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts
{
    public interface ICoroutineRoot
    {
        Coroutine RunAsync(IEnumerator routine);
    }
}
