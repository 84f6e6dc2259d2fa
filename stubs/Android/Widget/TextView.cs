// Stand-in for the Android platform (Xamarin.Android API): TextView and EditText, measuring and
// drawing their text with the stand-in's font model (advance 0.5 x text size a character, line
// height round(1.2 x text size)), wrapped to the width given.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
	public class TextView : View
	{
		public class EditorActionEventArgs : EventArgs
		{
			public EditorActionEventArgs (bool handled, ImeAction actionId, KeyEvent e)
			{
				Handled = handled;
				ActionId = actionId;
				Event = e;
			}

			public bool Handled { get; set; }
			public ImeAction ActionId { get; private set; }
			public KeyEvent Event { get; private set; }
		}

		sealed class EditableWatcher : Java.Lang.Object, ITextWatcher
		{
			readonly TextView _owner;
			public EditableWatcher (TextView owner) { _owner = owner; }
			public void BeforeTextChanged (Java.Lang.ICharSequence s, int start, int count, int after) { _owner.SendBeforeTextChanged (s, start, count, after); }
			public void OnTextChanged (Java.Lang.ICharSequence s, int start, int before, int count) { _owner.HandleTextChanged (s, start, before, count); }
			public void AfterTextChanged (IEditable s) { _owner.SendAfterTextChanged (s); }
		}

		readonly TextPaint _paint = new TextPaint (PaintFlags.AntiAlias);
		readonly List<ITextWatcher> _listeners = new List<ITextWatcher> ();
		readonly EditableWatcher _watcher;
		Java.Lang.ICharSequence _text = new Java.Lang.String ("");
		int _selStart = -1, _selEnd = -1;
		int _oldSelStart, _oldSelEnd;
		bool _singleLine;
		bool _horizontallyScrolling;
		bool _allCaps;
		int _maxLines = int.MaxValue;
		int _minLines;
		float _spacingAdd;
		float _spacingMult = 1;
		GravityFlags _gravity = GravityFlags.Top | GravityFlags.Start;
		Color _textColor = Color.Argb (0xDE, 0, 0, 0);
		Color _hintColor = Color.Argb (0x61, 0, 0, 0);
		string _hint;
		IKeyListener _keyListener;
		InputTypes _inputType;
		IInputFilter [] _filters = new IInputFilter [0];

		public TextView (Context context) : base (context)
		{
			_watcher = new EditableWatcher (this);
			_paint.TextSize = TypedValue.ApplyDimension (ComplexUnitType.Sp, 14, context.Resources.DisplayMetrics);
			_paint.Color = _textColor;
			if (DefaultEditable) {
				_keyListener = TextKeyListener.GetInstance ();
				_inputType = InputTypes.ClassText | InputTypes.TextFlagMultiLine;
				SetText ("");
			}
		}

		protected virtual bool DefaultEditable { get { return false; } }

		// Text

		public string Text {
			get { return _text.ToString (); }
			set { SetText (value); }
		}

		public Java.Lang.ICharSequence TextFormatted {
			get { return _text; }
			set { SetText (value); }
		}

		public IEditable EditableText { get { return _text as IEditable; } }

		public int Length () { return _text.Length (); }

		public void SetText (string text)
		{
			SetText (new Java.Lang.String (text ?? ""));
		}

		/// <summary>Replaces the text; an editable one runs the filters and, as on Android, puts the caret at 0.</summary>
		public void SetText (Java.Lang.ICharSequence text)
		{
			text = text ?? new Java.Lang.String ("");
			// Filters run here only for an editable view; Android's TextView runs them on every
			// SetText, editable or not.
			if (DefaultEditable) {
				foreach (var filter in _filters) {
					var filtered = filter.FilterFormatted (text, 0, text.Length (), new SpannableString (""), 0, 0);
					if (filtered != null)
						text = filtered;
				}
			}
			var old = _text;
			int oldLength = old.Length ();
			SendBeforeTextChanged (old, 0, oldLength, text.Length ());
			var oldEditable = old as SpannableStringBuilder;
			if (oldEditable != null)
				oldEditable.Watchers.Remove (_watcher);
			if (DefaultEditable) {
				var editable = new SpannableStringBuilder (text);
				editable.SetFilters (_filters);
				editable.Watchers.Add (_watcher);
				_text = editable;
				_oldSelStart = _selStart;
				_oldSelEnd = _selEnd;
				_selStart = _selEnd = 0;
			} else
				_text = text;
			SendOnTextChanged (_text, 0, oldLength, _text.Length ());
			// A plain text view passes null to after-change handlers in this stub, while Android's
			// TextView turns its text into an editable buffer whenever watchers are attached and
			// hands them that buffer.
			SendAfterTextChanged (_text as IEditable);
			NotifySelectionIfMoved ();
			RequestLayout ();
			Invalidate ();
		}

		public void Append (Java.Lang.ICharSequence text)
		{
			var editable = _text as IEditable;
			if (editable != null)
				editable.Append (text);
			else
				SetText (_text.ToString () + text);
		}

		public string Hint {
			get { return _hint; }
			set {
				_hint = value;
				RequestLayout ();
				Invalidate ();
			}
		}

		public void SetFilters (IInputFilter [] filters)
		{
			_filters = filters ?? new IInputFilter [0];
			var editable = _text as IEditable;
			if (editable != null)
				editable.SetFilters (_filters);
		}

		// Change notification

		public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
		public event EventHandler<TextChangedEventArgs> TextChanged;
		public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
		public event EventHandler<EditorActionEventArgs> EditorAction;

		void SendBeforeTextChanged (Java.Lang.ICharSequence s, int start, int before, int after)
		{
			_oldSelStart = _selStart;
			_oldSelEnd = _selEnd;
			foreach (var w in _listeners.ToArray ())
				w.BeforeTextChanged (s, start, before, after);
			var handler = BeforeTextChanged;
			if (handler != null)
				handler (this, new TextChangedEventArgs (s, start, before, after));
		}

		void HandleTextChanged (Java.Lang.ICharSequence s, int start, int before, int after)
		{
			// The caret and selection move with the edit, as Android's selection spans do.
			_selStart = MoveSelection (_selStart, start, before, after);
			_selEnd = MoveSelection (_selEnd, start, before, after);
			SendOnTextChanged (s, start, before, after);
		}

		static int MoveSelection (int p, int start, int before, int after)
		{
			if (p < start)
				return p;
			if (p >= start + before)
				return p + after - before;
			return start + after;
		}

		void SendOnTextChanged (Java.Lang.ICharSequence s, int start, int before, int after)
		{
			foreach (var w in _listeners.ToArray ())
				w.OnTextChanged (s, start, before, after);
			var handler = TextChanged;
			if (handler != null)
				handler (this, new TextChangedEventArgs (s, start, before, after));
			OnTextChanged (s, start, before, after);
		}

		void SendAfterTextChanged (IEditable s)
		{
			foreach (var w in _listeners.ToArray ())
				w.AfterTextChanged (s);
			var handler = AfterTextChanged;
			if (handler != null)
				handler (this, new AfterTextChangedEventArgs (s));
			if (s != null) {
				RequestLayout ();
				Invalidate ();
				NotifySelectionIfMoved ();
			}
		}

		void NotifySelectionIfMoved ()
		{
			if (_selStart != _oldSelStart || _selEnd != _oldSelEnd) {
				_oldSelStart = _selStart;
				_oldSelEnd = _selEnd;
				OnSelectionChanged (_selStart, _selEnd);
			}
		}

		protected virtual void OnTextChanged (Java.Lang.ICharSequence text, int start, int lengthBefore, int lengthAfter)
		{
		}

		protected virtual void OnSelectionChanged (int selStart, int selEnd)
		{
		}

		// Selection

		public int SelectionStart { get { return _selStart; } }
		public int SelectionEnd { get { return _selEnd; } }

		internal void SetSelectionInternal (int index)
		{
			SetSelectionInternal (index, index);
		}

		internal void SetSelectionInternal (int start, int stop)
		{
			if (!(_text is IEditable))
				return;
			_oldSelStart = _selStart;
			_oldSelEnd = _selEnd;
			_selStart = start;
			_selEnd = stop;
			NotifySelectionIfMoved ();
			Invalidate ();
		}

		// Appearance

		public TextPaint Paint { get { return _paint; } }

		/// <summary>In pixels; setting takes scaled pixels (sp), as on Android.</summary>
		public float TextSize {
			get { return _paint.TextSize; }
			set { SetTextSize (ComplexUnitType.Sp, value); }
		}

		public void SetTextSize (ComplexUnitType unit, float size)
		{
			float px = TypedValue.ApplyDimension (unit, size, Context.Resources.DisplayMetrics);
			if (px == _paint.TextSize)
				return;
			_paint.TextSize = px;
			RequestLayout ();
			Invalidate ();
		}

		public Typeface Typeface {
			get { return _paint.Typeface; }
			set { SetTypeface (value); }
		}

		public void SetTypeface (Typeface tf)
		{
			if (_paint.Typeface == tf)
				return;
			_paint.SetTypeface (tf);
			RequestLayout ();
			Invalidate ();
		}

		/// <summary>As on Android: the face in the style asked, with fake bold where the face has no bold.</summary>
		public void SetTypeface (Typeface tf, TypefaceStyle style)
		{
			if (style > 0) {
				tf = tf == null ? Typeface.DefaultFromStyle (style) : Typeface.Create (tf, style);
				SetTypeface (tf);
				var need = style & ~(tf != null ? tf.Style : 0);
				_paint.FakeBoldText = (need & TypefaceStyle.Bold) != 0;
				_paint.TextSkewX = (need & TypefaceStyle.Italic) != 0 ? -0.25f : 0;
			} else {
				_paint.FakeBoldText = false;
				_paint.TextSkewX = 0;
				SetTypeface (tf);
			}
		}

		public void SetTextColor (Color color)
		{
			_textColor = color;
			_paint.Color = color;
			Invalidate ();
		}

		public int CurrentTextColor { get { return _textColor.ToArgb (); } }

		public GravityFlags Gravity {
			get { return _gravity; }
			set {
				if ((value & GravityFlags.RelativeHorizontalGravityMask) == 0)
					value |= GravityFlags.Start;
				if ((value & GravityFlags.VerticalGravityMask) == 0)
					value |= GravityFlags.Top;
				_gravity = value;
				Invalidate ();
			}
		}

		public void SetShadowLayer (float radius, float dx, float dy, Color color)
		{
			_paint.SetShadowLayer (radius, dx, dy, color);
			Invalidate ();
		}

		public void SetAllCaps (bool allCaps)
		{
			_allCaps = allCaps;
			RequestLayout ();
			Invalidate ();
		}

		// Lines

		public void SetSingleLine (bool singleLine)
		{
			if ((_inputType & InputTypes.MaskClass) == InputTypes.ClassText) {
				if (singleLine)
					_inputType &= ~InputTypes.TextFlagMultiLine;
				else
					_inputType |= InputTypes.TextFlagMultiLine;
			}
			ApplySingleLine (singleLine, true);
		}

		void ApplySingleLine (bool singleLine, bool changeMaxLines)
		{
			_singleLine = singleLine;
			if (singleLine) {
				SetLines (1);
				SetHorizontallyScrolling (true);
			} else {
				if (changeMaxLines)
					SetMaxLines (int.MaxValue);
				SetHorizontallyScrolling (false);
			}
		}

		public void SetLines (int lines)
		{
			_minLines = _maxLines = lines;
			RequestLayout ();
			Invalidate ();
		}

		public void SetMaxLines (int maxLines)
		{
			_maxLines = maxLines;
			RequestLayout ();
			Invalidate ();
		}

		public void SetHorizontallyScrolling (bool whether)
		{
			if (_horizontallyScrolling == whether)
				return;
			_horizontallyScrolling = whether;
			RequestLayout ();
			Invalidate ();
		}

		public int LineHeight {
			get { return (int)Math.Round (_paint.GetFontMetricsInt (null) * _spacingMult + _spacingAdd); }
		}

		public int LineCount { get { return CurrentLines ().Count; } }

		// Editing

		/// <summary>Setting it also sets the key listener, as on Android (numbers get digits only).</summary>
		public InputTypes InputType {
			get { return _inputType; }
			set {
				var cls = value & InputTypes.MaskClass;
				// Every class other than number gets the text key listener in this stub; Android
				// gives phone and date or time classes listeners of their own.
				if (cls == InputTypes.ClassNumber)
					_keyListener = DigitsKeyListener.GetInstance ((value & InputTypes.NumberFlagSigned) != 0, (value & InputTypes.NumberFlagDecimal) != 0);
				else
					_keyListener = TextKeyListener.GetInstance ();
				_inputType = value;
				bool singleLine = (value & (InputTypes.MaskClass | InputTypes.TextFlagMultiLine)) != (InputTypes.ClassText | InputTypes.TextFlagMultiLine);
				if (_singleLine != singleLine)
					ApplySingleLine (singleLine, true);
			}
		}

		/// <summary>As on Android, the input type follows the listener (none when null).</summary>
		public IKeyListener KeyListener {
			get { return _keyListener; }
			set {
				_keyListener = value;
				if (value != null) {
					_inputType = value.InputType;
					if ((_inputType & InputTypes.MaskClass) == InputTypes.ClassText && !_singleLine)
						_inputType |= InputTypes.TextFlagMultiLine;
				} else
					_inputType = InputTypes.Null;
			}
		}

		public ImeAction ImeOptions { get; set; }

		public override bool OnCheckIsTextEditor ()
		{
			return DefaultEditable && _inputType != InputTypes.Null;
		}

		public void OnEditorAction (ImeAction actionCode)
		{
			var handler = EditorAction;
			if (handler != null) {
				var args = new EditorActionEventArgs (true, actionCode, null);
				handler (this, args);
				if (args.Handled)
					return;
			}
			// Only Done has a default action in this stub; when the handler leaves the action
			// unhandled, Android also moves focus for Next and Previous.
			if (actionCode == ImeAction.Done) {
				var imm = Context.GetSystemService (Context.InputMethodService) as InputMethodManager;
				if (imm != null)
					imm.HideSoftInputFromWindow (WindowToken, 0);
			}
		}

		public override bool OnKeyDown (Keycode keyCode, KeyEvent e)
		{
			if (DefaultEditable && _text is IEditable) {
				if ((keyCode == Keycode.Enter || keyCode == Keycode.NumpadEnter) && _singleLine) {
					var action = ImeOptions & ImeAction.ImeMaskAction;
					OnEditorAction (action == ImeAction.Unspecified ? ImeAction.Done : action);
					return true;
				}
				if (_keyListener != null && _keyListener.OnKeyDown (this, (IEditable)_text, keyCode, e))
					return true;
			}
			return base.OnKeyDown (keyCode, e);
		}

		public override bool OnKeyUp (Keycode keyCode, KeyEvent e)
		{
			if (DefaultEditable && _keyListener != null && _text is IEditable && _keyListener.OnKeyUp (this, (IEditable)_text, keyCode, e))
				return true;
			return base.OnKeyUp (keyCode, e);
		}

		public override bool OnKeyMultiple (Keycode keyCode, int repeatCount, KeyEvent e)
		{
			if (DefaultEditable && _keyListener != null && _text is IEditable)
				return _keyListener.OnKeyOther (this, (IEditable)_text, e);
			return base.OnKeyMultiple (keyCode, repeatCount, e);
		}

		/// <summary>An editable text view puts the caret where it is tapped and shows the soft keyboard.</summary>
		public override bool OnTouchEvent (MotionEvent e)
		{
			bool wasPressed = Pressed;
			bool handled = base.OnTouchEvent (e);
			if (DefaultEditable && Enabled && e.ActionMasked == MotionEventActions.Up && wasPressed && IsFocused) {
				SetSelectionInternal (GetOffsetForPosition (e.GetX (), e.GetY ()));
				var imm = Context.GetSystemService (Context.InputMethodService) as InputMethodManager;
				if (imm != null)
					imm.ShowSoftInput (this, 0);
			}
			return handled;
		}

		// Layout of the text

		public virtual int CompoundPaddingLeft { get { return PaddingLeft; } }
		public virtual int CompoundPaddingRight { get { return PaddingRight; } }
		public virtual int CompoundPaddingTop { get { return PaddingTop; } }
		public virtual int CompoundPaddingBottom { get { return PaddingBottom; } }

		bool ShowsHint { get { return _text.Length () == 0 && !string.IsNullOrEmpty (_hint); } }

		string DisplayText {
			get {
				var text = ShowsHint ? _hint : _text.ToString ();
				if (_allCaps)
					text = text.ToUpperInvariant ();
				if (_singleLine)
					text = text.Replace ('\n', ' ').Replace ('\r', '\uFEFF');
				return text;
			}
		}

		List<KeyValuePair<int, string>> Lines (int textWidth)
		{
			bool wraps = !_horizontallyScrolling && !_singleLine;
			return FontModel.WrapLines (DisplayText, wraps ? Math.Max (0, textWidth) : -1, _paint.TextSize, _paint.TextScaleX);
		}

		List<KeyValuePair<int, string>> CurrentLines ()
		{
			int width = Width > 0 ? Width : MeasuredWidth;
			return Lines (width - CompoundPaddingLeft - CompoundPaddingRight);
		}

		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			var widthMode = MeasureSpec.GetMode (widthMeasureSpec);
			var heightMode = MeasureSpec.GetMode (heightMeasureSpec);
			int widthSize = MeasureSpec.GetSize (widthMeasureSpec);
			int heightSize = MeasureSpec.GetSize (heightMeasureSpec);
			int horizontalPadding = CompoundPaddingLeft + CompoundPaddingRight;
			int verticalPadding = CompoundPaddingTop + CompoundPaddingBottom;

			int width;
			if (widthMode == MeasureSpecMode.Exactly)
				width = widthSize;
			else {
				float desired = 0;
				foreach (var line in FontModel.WrapLines (DisplayText, -1, _paint.TextSize, _paint.TextScaleX))
					desired = Math.Max (desired, FontModel.LineWidth (line.Value, _paint.TextSize, _paint.TextScaleX));
				width = Math.Max ((int)Math.Ceiling (desired) + horizontalPadding, SuggestedMinimumWidth);
				if (widthMode == MeasureSpecMode.AtMost)
					width = Math.Min (widthSize, width);
			}

			int height;
			if (heightMode == MeasureSpecMode.Exactly)
				height = heightSize;
			else {
				int lineCount = Math.Max (_minLines, Math.Min (_maxLines, Lines (width - horizontalPadding).Count));
				height = Math.Max (lineCount * LineHeight + verticalPadding, SuggestedMinimumHeight);
				if (heightMode == MeasureSpecMode.AtMost)
					height = Math.Min (heightSize, height);
			}
			SetMeasuredDimension (width, height);
		}

		int VerticalOffset (int lineCount)
		{
			int available = Height - CompoundPaddingTop - CompoundPaddingBottom;
			int block = Math.Min (lineCount, _maxLines) * LineHeight;
			if (block >= available)
				return 0;
			var vertical = _gravity & GravityFlags.VerticalGravityMask;
			if (vertical == GravityFlags.Bottom)
				return available - block;
			if (vertical == GravityFlags.CenterVertical)
				return (available - block) / 2;
			return 0;
		}

		float LineLeft (string line)
		{
			int available = Width - CompoundPaddingLeft - CompoundPaddingRight;
			float lineWidth = FontModel.LineWidth (line, _paint.TextSize, _paint.TextScaleX);
			var horizontal = _gravity & GravityFlags.HorizontalGravityMask;
			if (horizontal == GravityFlags.CenterHorizontal)
				return CompoundPaddingLeft + (available - lineWidth) / 2;
			if (horizontal == GravityFlags.Right)
				return CompoundPaddingLeft + available - lineWidth;
			return CompoundPaddingLeft;
		}

		/// <summary>The text offset nearest a point in the view.</summary>
		public int GetOffsetForPosition (float x, float y)
		{
			var lines = CurrentLines ();
			if (ShowsHint)
				return 0;
			int index = (int)Math.Floor ((y + ScrollY - CompoundPaddingTop - VerticalOffset (lines.Count)) / Math.Max (1, LineHeight));
			index = Math.Max (0, Math.Min (lines.Count - 1, index));
			var line = lines [index];
			float px = x + ScrollX - LineLeft (line.Value);
			int offset = 0;
			float advance = 0;
			while (offset < line.Value.Length) {
				float a = FontModel.Advance (line.Value [offset], _paint.TextSize, _paint.TextScaleX);
				if (advance + a / 2 > px)
					break;
				advance += a;
				offset++;
			}
			return Math.Min (_text.Length (), line.Key + offset);
		}

		/// <summary>
		/// Draws only the text lines, with no caret and no selection highlight, both of which
		/// Android's TextView draws for editable text.
		/// </summary>
		protected override void OnDraw (Canvas canvas)
		{
			var lines = CurrentLines ();
			var paint = new TextPaint (_paint);
			paint.Color = ShowsHint ? _hintColor : _textColor;
			int top = CompoundPaddingTop + VerticalOffset (lines.Count);
			int ascent = (int)Math.Round (_paint.Ascent ());
			for (int i = 0; i < lines.Count && i < _maxLines; i++) {
				var text = lines [i].Value.TrimEnd (' ');
				if (text.Length > 0)
					canvas.DrawText (text, LineLeft (lines [i].Value), top + i * LineHeight - ascent, paint);
			}
		}
	}

	public class EditText : TextView
	{
		public EditText (Context context) : base (context)
		{
			FocusableInTouchMode = true;
			Clickable = true;
			LongClickable = true;
			int padding = (int)(4 * context.Resources.DisplayMetrics.Density + 0.5f);
			SetPadding (padding, padding, padding, padding);
		}

		protected override bool DefaultEditable { get { return true; } }

		public void SetSelection (int index)
		{
			SetSelection (index, index);
		}

		public void SetSelection (int start, int stop)
		{
			if (start < 0 || stop < 0 || start > Length () || stop > Length ())
				throw new Java.Lang.IndexOutOfBoundsException ("setSpan (" + start + " ... " + stop + ") ends beyond length " + Length ());
			SetSelectionInternal (start, stop);
		}
	}
}
