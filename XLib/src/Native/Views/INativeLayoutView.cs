/*
 * Platform container view contract covering child management, vertical scrolling and layout
 * bracketing.
 */
using System.Drawing;

namespace XLib.Native.Views
{
	public interface INativeLayoutView : INativeView
	{
		void Add (INativeView childNativeView, int childIndex = -1);
		void Remove (INativeView childNativeView);

		bool VerticalScrolling { get; set; }
		int VerticalScrollPosition { get; set; }
		int MaxVerticalScrollPosition { get; }
		Size GetScrollBarSizes (Rectangle contentRect);

		/// <summary>
		/// Called as a pair around a layout pass.
		/// </summary>
		void OnLayoutBegin ();
		void OnLayoutEnd ();
	}
}
