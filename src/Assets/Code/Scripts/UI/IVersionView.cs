/*
 * Contract for a view that stores and returns a version string.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI
{
	public interface IVersionView
	{
		void SetVersion(string version);
		string GetVersion();
	}
}
