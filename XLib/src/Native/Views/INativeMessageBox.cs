/*
 * Minimal platform message box contract, plus the standard button sets.
 */
namespace XLib.Native.Views
{
	public interface INativeMessageBox
	{
		void Show ();

		void Close ();
	}
}

namespace XLib.Views
{
	public enum XMessageBoxButtons
	{
		Ok = 0,
		OkCancel,
		YesNo,
		None,
	}
}
