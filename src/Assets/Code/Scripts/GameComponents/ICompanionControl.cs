/*
 * Exposes the current companions, each as a companion behaviour set.
 */
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.GameComponents.Companion;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.GameComponents
{
    public interface ICompanionControl
    {
        IEnumerable<CompanionBehaviourSet> CurrentCompanions { get; }
    }
}
