// Stand-in for the Android platform (Xamarin.Android API): key listeners that edit the text of
// an EditText from key events (characters, Del, ForwardDel and caret movement).
using Android.Views;
using Android.Widget;

namespace Android.Text.Method
{
	public interface IKeyListener
	{
		InputTypes InputType { get; }
		bool OnKeyDown (View view, IEditable text, Keycode keyCode, KeyEvent e);
		bool OnKeyUp (View view, IEditable text, Keycode keyCode, KeyEvent e);
		bool OnKeyOther (View view, IEditable text, KeyEvent e);
	}

	public class TextKeyListener : Java.Lang.Object, IKeyListener
	{
		static readonly TextKeyListener _instance = new TextKeyListener ();

		public static TextKeyListener GetInstance ()
		{
			return _instance;
		}

		public virtual InputTypes InputType { get { return InputTypes.ClassText; } }

		/// <summary>Whether a typed character goes in.</summary>
		protected virtual bool Accepts (char c)
		{
			return true;
		}

		static void Selection (View view, IEditable text, out int a, out int b)
		{
			var tv = view as TextView;
			a = tv != null ? tv.SelectionStart : -1;
			b = tv != null ? tv.SelectionEnd : -1;
			if (a < 0 || b < 0)
				a = b = text.Length ();
			if (a > b) {
				int t = a;
				a = b;
				b = t;
			}
		}

		public virtual bool OnKeyDown (View view, IEditable text, Keycode keyCode, KeyEvent e)
		{
			int a, b;
			Selection (view, text, out a, out b);
			var tv = view as TextView;
			switch (keyCode) {
			case Keycode.Del:
				if (a != b)
					text.Delete (a, b);
				else if (a > 0)
					text.Delete (a - 1, a);
				return true;
			case Keycode.ForwardDel:
				if (a != b)
					text.Delete (a, b);
				else if (b < text.Length ())
					text.Delete (b, b + 1);
				return true;
			// Caret movement is handled and consumed here, whereas on Android a key listener
			// leaves arrow, Home and End keys to the view's movement method.
			case Keycode.DpadLeft:
				if (tv != null)
					tv.SetSelectionInternal (a != b ? a : System.Math.Max (0, a - 1));
				return true;
			case Keycode.DpadRight:
				if (tv != null)
					tv.SetSelectionInternal (a != b ? b : System.Math.Min (text.Length (), b + 1));
				return true;
			case Keycode.MoveHome:
				if (tv != null)
					tv.SetSelectionInternal (0);
				return true;
			case Keycode.MoveEnd:
				if (tv != null)
					tv.SetSelectionInternal (text.Length ());
				return true;
			}
			int c = e.GetUnicodeChar (e.MetaState);
			if (c == 0 || c == '\t')
				return false;
			if (Accepts ((char)c))
				text.Replace (a, b, ((char)c).ToString ());
			return true;
		}

		public virtual bool OnKeyUp (View view, IEditable text, Keycode keyCode, KeyEvent e)
		{
			return false;
		}

		public virtual bool OnKeyOther (View view, IEditable text, KeyEvent e)
		{
			if (e.Action != KeyEventActions.Multiple || e.KeyCode != Keycode.Unknown || e.Characters == null)
				return false;
			var accepted = new System.Text.StringBuilder ();
			foreach (var c in e.Characters)
				if (Accepts (c))
					accepted.Append (c);
			int a, b;
			Selection (view, text, out a, out b);
			text.Replace (a, b, accepted.ToString ());
			return true;
		}
	}

	public class DigitsKeyListener : TextKeyListener
	{
		readonly string _accepted;
		readonly InputTypes _inputType;

		DigitsKeyListener (string accepted, InputTypes inputType)
		{
			_accepted = accepted;
			_inputType = inputType;
		}

		public static DigitsKeyListener GetInstance (bool sign, bool @decimal)
		{
			var type = InputTypes.ClassNumber | (sign ? InputTypes.NumberFlagSigned : 0) | (@decimal ? InputTypes.NumberFlagDecimal : 0);
			return new DigitsKeyListener ("0123456789" + (sign ? "-+" : "") + (@decimal ? "." : ""), type);
		}

		public override InputTypes InputType { get { return _inputType; } }

		/// <summary>
		/// Any listed character is accepted at any position, while Android's DigitsKeyListener also
		/// filters by place, keeping a sign only at the start and at most one decimal point.
		/// </summary>
		protected override bool Accepts (char c)
		{
			return _accepted.IndexOf (c) >= 0;
		}
	}
}
