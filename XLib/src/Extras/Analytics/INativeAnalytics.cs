/*
 * Platform hook for reporting the current screen.
 */
using XLib;

namespace XLib.Extras.Analytics
{
	public interface INativeAnalytics
	{
		void SetCurrentScreen (string screenName);
	}
}
