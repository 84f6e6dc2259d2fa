/*
 * Abstract base for brush types passed to path fills; it holds no state.
 */
namespace XLib.Drawing
{
	public abstract class XBrush
	{
		public XBrush()
		{
		}
	}

}
