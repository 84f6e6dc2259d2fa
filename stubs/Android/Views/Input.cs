// Stand-in for the Android platform (Xamarin.Android API): MotionEvent, KeyEvent and their enums.
using System;

namespace Android.Views
{
	public enum MotionEventActions
	{
		Down = 0, Up = 1, Move = 2, Cancel = 3, Mask = 255
	}

	[Flags]
	public enum MetaKeyStates
	{
		None = 0, ShiftOn = 1, CapsLockOn = 1048576
	}

	public enum KeyEventActions
	{
		Down = 0, Up = 1, Multiple = 2
	}

	public enum Keycode
	{
		Unknown = 0, Back = 4, Num0 = 7, Num1 = 8, Num2 = 9, Num3 = 10, Num4 = 11, Num5 = 12, Num6 = 13,
		Num7 = 14, Num8 = 15, Num9 = 16, Star = 17, Pound = 18, DpadUp = 19, DpadDown = 20, DpadLeft = 21,
		DpadRight = 22, DpadCenter = 23, A = 29, B = 30, C = 31, D = 32, E = 33, F = 34, G = 35, H = 36,
		I = 37, J = 38, K = 39, L = 40, M = 41, N = 42, O = 43, P = 44, Q = 45, R = 46, S = 47, T = 48,
		U = 49, V = 50, W = 51, X = 52, Y = 53, Z = 54, Comma = 55, Period = 56, Tab = 61, Space = 62,
		Enter = 66, Del = 67, Grave = 68, Minus = 69, Equals = 70, LeftBracket = 71, RightBracket = 72,
		Backslash = 73, Semicolon = 74, Apostrophe = 75, Slash = 76, At = 77, Plus = 81, PageUp = 92,
		PageDown = 93, Escape = 111, ForwardDel = 112, MoveHome = 122, MoveEnd = 123, Numpad0 = 144,
		Numpad1 = 145, Numpad2 = 146, Numpad3 = 147, Numpad4 = 148, Numpad5 = 149, Numpad6 = 150,
		Numpad7 = 151, Numpad8 = 152, Numpad9 = 153, NumpadDivide = 154, NumpadMultiply = 155,
		NumpadSubtract = 156, NumpadAdd = 157, NumpadDot = 158, NumpadEnter = 160, NumpadEquals = 161
	}

	public sealed class MotionEvent : Java.Lang.Object
	{
		float _x, _y;

		MotionEvent ()
		{
		}

		public static MotionEvent Obtain (long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState)
		{
			return new MotionEvent {
				DownTime = downTime, EventTime = eventTime, Action = action,
				_x = x, _y = y, RawX = x, RawY = y, MetaState = metaState
			};
		}

		public static MotionEvent Obtain (MotionEvent other)
		{
			return new MotionEvent {
				DownTime = other.DownTime, EventTime = other.EventTime, Action = other.Action,
				_x = other._x, _y = other._y, RawX = other.RawX, RawY = other.RawY, MetaState = other.MetaState
			};
		}

		public MotionEventActions Action { get; set; }
		public MotionEventActions ActionMasked { get { return Action & MotionEventActions.Mask; } }
		public long DownTime { get; private set; }
		public long EventTime { get; private set; }
		public MetaKeyStates MetaState { get; private set; }
		public float RawX { get; private set; }
		public float RawY { get; private set; }

		public float GetX () { return _x; }
		public float GetY () { return _y; }

		public void OffsetLocation (float deltaX, float deltaY)
		{
			_x += deltaX;
			_y += deltaY;
		}

		public override string ToString ()
		{
			return "MotionEvent { action=" + Action + ", x=" + _x + ", y=" + _y + " }";
		}
	}

	public class KeyEvent : Java.Lang.Object
	{
		public KeyEvent (KeyEventActions action, Keycode code) : this (0, 0, action, code, 0, MetaKeyStates.None)
		{
		}

		public KeyEvent (long downTime, long eventTime, KeyEventActions action, Keycode code, int repeat, MetaKeyStates metaState)
		{
			DownTime = downTime;
			EventTime = eventTime;
			Action = action;
			KeyCode = code;
			RepeatCount = repeat;
			MetaState = metaState;
		}

		/// <summary>An ACTION_MULTIPLE event carrying characters that have no key.</summary>
		public KeyEvent (long time, string characters, int deviceId, int flags)
			: this (time, time, KeyEventActions.Multiple, Keycode.Unknown, 0, MetaKeyStates.None)
		{
			// deviceId and flags are dropped here, while Android's KeyEvent keeps them and reports
			// them through its device id and flags.
			Characters = characters;
		}

		public KeyEventActions Action { get; private set; }
		public Keycode KeyCode { get; private set; }
		public int RepeatCount { get; private set; }
		public MetaKeyStates MetaState { get; private set; }
		public long DownTime { get; private set; }
		public long EventTime { get; private set; }
		public string Characters { get; private set; }

		const string ShiftedDigits = ")!@#$%^&*(";

		/// <summary>The character of the key on a US keyboard layout, or 0.</summary>
		public int GetUnicodeChar (MetaKeyStates metaState)
		{
			// Android looks the key up in the device's key character map. This stub uses one fixed
			// US table instead, so any key not listed below gives 0, and the result never depends
			// on the device that sent the event.
			bool shift = (metaState & MetaKeyStates.ShiftOn) != 0 || (metaState & MetaKeyStates.CapsLockOn) != 0;
			var k = KeyCode;
			if (k >= Keycode.A && k <= Keycode.Z)
				return (shift ? 'A' : 'a') + (k - Keycode.A);
			if (k >= Keycode.Num0 && k <= Keycode.Num9)
				return (metaState & MetaKeyStates.ShiftOn) != 0 ? ShiftedDigits [k - Keycode.Num0] : '0' + (k - Keycode.Num0);
			if (k >= Keycode.Numpad0 && k <= Keycode.Numpad9)
				return '0' + (k - Keycode.Numpad0);
			bool s = (metaState & MetaKeyStates.ShiftOn) != 0;
			switch (k) {
			case Keycode.Space: return ' ';
			case Keycode.Enter: case Keycode.NumpadEnter: return '\n';
			case Keycode.Tab: return '\t';
			case Keycode.Comma: return s ? '<' : ',';
			case Keycode.Period: return s ? '>' : '.';
			case Keycode.Minus: return s ? '_' : '-';
			case Keycode.Equals: return s ? '+' : '=';
			case Keycode.Plus: return '+';
			case Keycode.Slash: return s ? '?' : '/';
			case Keycode.Backslash: return s ? '|' : '\\';
			case Keycode.Semicolon: return s ? ':' : ';';
			case Keycode.Apostrophe: return s ? '"' : '\'';
			case Keycode.Grave: return s ? '~' : '`';
			case Keycode.LeftBracket: return s ? '{' : '[';
			case Keycode.RightBracket: return s ? '}' : ']';
			case Keycode.At: return '@';
			case Keycode.Star: case Keycode.NumpadMultiply: return '*';
			case Keycode.Pound: return '#';
			case Keycode.NumpadDot: return '.';
			case Keycode.NumpadAdd: return '+';
			case Keycode.NumpadSubtract: return '-';
			case Keycode.NumpadDivide: return '/';
			default: return 0;
			}
		}

		public override string ToString ()
		{
			return "KeyEvent { action=" + Action + ", keyCode=" + KeyCode + ", metaState=" + MetaState + " }";
		}
	}
}
