/*
 * Kinds of UI events: pointer, drag, key and selection events, plus cancel.
 */
using XLib.Drawing;

namespace XLib.Views
{
	public enum XViewUIEventType
	{
		None = 0,
		Click,
		Selected,
		Deselected,
		MouseEnter,
		MouseLeave,

		MouseDown,
		MouseMove,
		MouseUp,

		DragStart,
		DragMove,
		DragEnd,

		KeyDown,

		Cancel,
	}
}
