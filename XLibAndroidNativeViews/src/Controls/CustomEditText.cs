using System;

using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;

using XLib;
using XLib.Views;

namespace XLibAndroid.Controls
{
	/// <summary>
	/// An EditText that reports each key down as an XKeys key (a handler may drop it through
	/// SuppressKey), reports selection moves, and takes a maximum text length.
	/// With XPlatform.Tweaks.Android.RaiseKeyPressEventsOnTextEditAutocompleteAndPaste, text that
	/// arrives without a key (autocomplete adding or deleting a character, a paste) is reported
	/// as key presses too, one for each character added, or Back for a deleted one.
	/// </summary>
	public class CustomEditText : EditText
	{
		public event EventHandler<XKeyEventArgs> CustomKeyPress;
		public event EventHandler SelectionChanged;

		bool _inKeyDown;

		public CustomEditText (Context context) : base (context)
		{
			TextChanged += CustomEditText_TextChanged;
		}

		/// <summary>
		/// Read-only text takes no input: keys are left to the activity and the control is no
		/// text editor for the input method.
		/// </summary>
		public bool CustomReadOnly { get; set; }

		/// <summary>
		/// 0 means no limit.
		/// </summary>
		public void SetMaxTextLength (int maxTextLength)
		{
			if (maxTextLength > 0)
			{
				SetFilters (new IInputFilter[] { new InputFilterLengthFilter (maxTextLength) });
			}
			else
			{
				SetFilters (new IInputFilter[0]);
			}
		}

		public override bool OnKeyDown (Keycode keyCode, KeyEvent e)
		{
			var args = new XKeyEventArgs (ToXKey (keyCode));
			CustomKeyPress?.Invoke (this, args);
			if (args.SuppressKey)
			{
				return true;
			}
			if (CustomReadOnly)
			{
				return false;
			}
			_inKeyDown = true;
			try
			{
				return base.OnKeyDown (keyCode, e);
			}
			finally
			{
				_inKeyDown = false;
			}
		}

		public override bool OnCheckIsTextEditor ()
		{
			return !CustomReadOnly && base.OnCheckIsTextEditor ();
		}

		protected override void OnSelectionChanged (int selStart, int selEnd)
		{
			base.OnSelectionChanged (selStart, selEnd);
			SelectionChanged?.Invoke (this, EventArgs.Empty);
		}

		void CustomEditText_TextChanged (object sender, TextChangedEventArgs e)
		{
			if (_inKeyDown || CustomKeyPress == null || !XPlatform.Tweaks.Android.RaiseKeyPressEventsOnTextEditAutocompleteAndPaste)
			{
				return;
			}
			string text = e.Text.ToString ();
			if (e.AfterCount == 0 && e.BeforeCount > 0)
			{
				CustomKeyPress (this, new XKeyEventArgs (XKeys.Back));
				return;
			}
			for (int i = e.Start + e.BeforeCount; i < e.Start + e.AfterCount && i < text.Length; i++)
			{
				CustomKeyPress (this, new XKeyEventArgs (ToXKey (text [i])));
			}
		}

		static XKeys ToXKey (Keycode keyCode)
		{
			if (keyCode >= Keycode.A && keyCode <= Keycode.Z)
			{
				return XKeys.A + (keyCode - Keycode.A);
			}
			if (keyCode >= Keycode.Num0 && keyCode <= Keycode.Num9)
			{
				return XKeys.D0 + (keyCode - Keycode.Num0);
			}
			switch (keyCode)
			{
				case Keycode.Escape: return XKeys.Escape;
				case Keycode.Del: return XKeys.Back;
				case Keycode.Tab: return XKeys.Tab;
				case Keycode.Enter: return XKeys.Enter;
				case Keycode.Space: return XKeys.Space;
				case Keycode.ForwardDel: return XKeys.Delete;
				case Keycode.DpadLeft: return XKeys.Left;
				case Keycode.DpadUp: return XKeys.Up;
				case Keycode.DpadRight: return XKeys.Right;
				case Keycode.DpadDown: return XKeys.Down;
				case Keycode.Minus: return XKeys.OemMinus;
				case Keycode.Period: return XKeys.OemPeriod;
				case Keycode.Comma: return XKeys.OemComma;
				default: return XKeys.None;
			}
		}

		static XKeys ToXKey (char c)
		{
			c = char.ToUpperInvariant (c);
			if (c >= 'A' && c <= 'Z')
			{
				return XKeys.A + (c - 'A');
			}
			if (c >= '0' && c <= '9')
			{
				return XKeys.D0 + (c - '0');
			}
			switch (c)
			{
				case ' ': return XKeys.Space;
				case '\n': return XKeys.Enter;
				case '\t': return XKeys.Tab;
				case '-': return XKeys.OemMinus;
				case '.': return XKeys.OemPeriod;
				case ',': return XKeys.OemComma;
				default: return XKeys.None;
			}
		}
	}
}
