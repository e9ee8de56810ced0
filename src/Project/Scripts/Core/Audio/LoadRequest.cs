/*
 * Declares a load request that is polled through Update, which returns a bool.
 */
namespace GalsaNia.Audio
{
	public interface LoadRequest
	{
		bool Update();
	}
}
