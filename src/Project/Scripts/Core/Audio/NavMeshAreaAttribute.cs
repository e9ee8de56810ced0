/*
 * Declares an empty Unity property attribute that carries no data.
 */
using UnityEngine;

namespace GalsaNia.Audio
{
	public class NavMeshAreaAttribute : PropertyAttribute
	{
		public NavMeshAreaAttribute ()
		{
		}
	}
}
