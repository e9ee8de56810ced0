/*
 * Defines what every input device source supplies: its device type, a LateUpdate hook, an
 * any-input check, and capture of a pressed button or moved axis.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider
{
	public abstract class AbstractInputProvider
	{
		public abstract InputType InputType { get; }

		public abstract void LateUpdate();

		public abstract bool HasAnyInput();
		public abstract AbstractInput CatchButtonInput(bool inverted);
		public abstract AbstractInput CatchAxisInput(bool inverted);
	}
}
