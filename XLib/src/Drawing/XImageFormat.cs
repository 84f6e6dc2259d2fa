/*
 * Image file formats, with Unknown as the zero default.
 */
namespace XLib.Drawing
{
	public enum XImageFormat
    {
		Unknown = 0,
		Jpeg,
		Png,
		Ico,
	}
}
