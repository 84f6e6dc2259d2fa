/*
 * Layout direction, either horizontal or vertical.
 */
namespace XLib.Views
{
    public enum XOrientation
	{
		Horizontal = 0,
        Vertical
    }
}
