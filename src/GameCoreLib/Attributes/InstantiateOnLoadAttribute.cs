/*
 * Attribute for classes only, not passed on to subclasses; it carries no data.
 */
using System;

namespace GalsaNia.GameCoreLib.Attributes
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class InstantiateOnLoadAttribute : Attribute
    {
    }
}
