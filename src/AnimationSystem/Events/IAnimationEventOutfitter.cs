/*
 * Contract for getting actor ids, audio actor ids and a world position by bone name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationSystem.Events
{
    public interface IAnimationEventOutfitter
    {
        IEnumerable<string> GetActorId();

        IEnumerable<string> GetAudioActorId();

        Vector3 GetPostion(string boneName);
    }
}
