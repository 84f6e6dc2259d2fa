/*
 * Binds an XTextEditView to a CustomEditText in both directions. Model property changes become
 * control settings, and the control's text, selection and key events flow back to the model. Two
 * flags break feedback loops. _inTextChangeHandler makes TextChanged ignore text pushed in from
 * the model, and _appendingText suppresses KeyDown notifications while text is being appended.
 * Read-only mode swaps the saved key listener for null. UpdateEditTextProps rebuilds input type,
 * line mode and IME action from InputType, SingleLine, WordWrap and CapitaliseSentences together,
 * so a change to any one of them reapplies all of them.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Media;
using XLib;
using XLib.Native;
using XLib.Native.Views;
using XLib.Views;
using XLibAndroid;

namespace XLibAndroid.Native.Views
{
	public class AndroidTextEditView : AndroidBaseView, INativeTextEditView
	{
		public AndroidTextEditView(Context context, XTextEditView xTextEditView)
			: base(context, xTextEditView)
		{
			_xTextEditView = xTextEditView;
			_editText = new XLibAndroid.Controls.CustomEditText(context);

			_editText.SetBackgroundColor(Android.Graphics.Color.Transparent);
			_editText.SetPadding(0, 0, 0, 0);
			_editText.CustomKeyPress += new EventHandler<XKeyEventArgs>(OnXViewKeyDown);
			_editText.SelectionChanged += new EventHandler(_editText_SelectionChanged);
			_editText.TextChanged += _editText_TextChanged;

			// The default key listener is kept so SetReadOnly can restore it after setting the
			// listener to null.
			_saveKeyListener = _editText.KeyListener;
			AddView(_editText);
			ContentControl = _editText;

			OnXViewTextChanged();
			OnXViewFontChanged();
			OnXViewForeColorChanged();
			UpdateEditTextProps();

			OnXViewTextAlignChanged();
			OnXViewReadOnlyChanged();
			OnXViewMaxTextLengthChanged();
			OnXViewCaretPositionChanged();
			OnXViewSelectionLengthChanged();
			OnXViewEmptyTextMessageChanged();
		}

		public int TextLength
		{
			get
			{
				return _editText.Length();
			}
		}

		public void AppendText(string text, System.Drawing.Color color, bool scrollIntoView)
		{
			if (string.IsNullOrEmpty(text))
				return;

			// A bare LF becomes CRLF only when the text contains no CRLF at all; for example,
			// "a\nb" becomes "a\r\nb". Mixed text is left unchanged.
			if (text.Contains("\n") && !text.Contains("\r\n"))
				text = text.Replace("\n", "\r\n");

			var spannableString = new Android.Text.SpannableString(text);
			// The exclusive-exclusive span covers only the appended text, so characters typed
			// later at either edge do not take on this color.
			spannableString.SetSpan(new Android.Text.Style.ForegroundColorSpan(color.ToAndroidColor()), 0, text.Length, Android.Text.SpanTypes.ExclusiveExclusive);

			// While this flag is set, OnXViewKeyDown sends no KeyDown notification to the model.
			_appendingText = true;

			// EditText.Append() is affected by the read-only state, so lift it temporarily.
			if (_xTextEditView.ReadOnly)
			{
				SetReadOnly(false);
				_editText.Append(spannableString);
				SetReadOnly(true);
			}
			else
				_editText.Append(spannableString);

			_appendingText = false;

			if (scrollIntoView)
				this.MoveCaretToEnd();
		}

		public void ReplaceSelectedText(string text, System.Drawing.Color color)
		{
			// Applies the same LF-to-CRLF rule as AppendText.
			if (!text.Contains("\r\n"))
				text = text.Replace("\n", "\r\n");

			var spannableString = _editText.TextFormatted as Android.Text.SpannableStringBuilder;
			if (spannableString == null)
			{
				XLog.NotSupported(this, "_editText.TextFormatted did not return a SpannableStringBuilder");
				return;
			}

			var iSelStart = _editText.SelectionStart;
			var iSelEnd = _editText.SelectionEnd;
			// Deletes only when the end is after the start; for example, a selection from 3 to 7
			// removes 4 characters. A reversed range gives 0 and deletes nothing.
			if (Math.Max(0, iSelEnd - iSelStart) > 0)
			{
				bool doText = text.Length > 0;
				// When replacement text follows, TextChanged is muted during the delete. The model
				// is then updated once, after the insert, rather than also for the shortened
				// intermediate text.
				if (doText)
					_inTextChangeHandler = true;
				spannableString.Delete(iSelStart, iSelEnd);
				if (doText)
					_inTextChangeHandler = false;
			}
			if (text.Length > 0)
			{
				// The text is inserted at the old selection start, and the color span covers
				// exactly the inserted characters.
				spannableString.Insert(iSelStart, text);
				spannableString.SetSpan(new Android.Text.Style.ForegroundColorSpan(color.ToAndroidColor()), iSelStart, iSelStart + text.Length, Android.Text.SpanTypes.ExclusiveExclusive);
			}
		}

		public void SetTextColor(int textStart, int textLength, System.Drawing.Color textColor, System.Drawing.Color backColor)
		{
			var editable = _editText.EditableText;
			if (editable == null)
			{
				XLog.InternalError("_editText.EditableText returned null");
				return;
			}

			// A whole-text call first removes all existing color spans. If the requested colors
			// equal the view's defaults, no new spans are added and the text returns to default
			// styling.
			if (textStart == 0 && textLength == this.TextLength)
			{
				RemoveSpans(editable, typeof(Android.Text.Style.ForegroundColorSpan));
				RemoveSpans(editable, typeof(Android.Text.Style.BackgroundColorSpan));
				if (textColor == _xTextEditView.ForeColor && backColor == _xTextEditView.BackColor)
					return;
			}
			editable.SetSpan(new Android.Text.Style.ForegroundColorSpan(textColor.ToAndroidColor()), textStart, textStart + textLength, Android.Text.SpanTypes.ExclusiveExclusive);
			editable.SetSpan(new Android.Text.Style.BackgroundColorSpan(backColor.ToAndroidColor()), textStart, textStart + textLength, Android.Text.SpanTypes.ExclusiveExclusive);
		}

		private void RemoveSpans(Android.Text.IEditable editable, Type type)
		{
			// Collects every span of the given type across the whole text.
			var spans = editable.GetSpans(0, editable.Length(), Java.Lang.Class.FromType(type));
			if (spans == null || spans.Length == 0)
				return;
			for (int i = 0; i < spans.Length; ++i)
				editable.RemoveSpan(spans[i]);
		}

		public void MoveCaretToEnd()
		{
			_editText.SetSelection(_editText.Length());

			// Scrolls only once the control has a height. The scroll is posted to the UI thread to
			// run later.
			if (_editText.Height > 0)
				XObject.PostToUIThread(() =>
				{
					// Example: 30 lines of 40 px in a 400 px control give 1200 - 400 + 10 = 810.
					var iOffsetY = Math.Max(0, _editText.LineCount * _editText.LineHeight - _editText.Height + (_editText.LineHeight / 4));
					_editText.ScrollTo(0, iOffsetY);
				});
		}

		protected override void OnXViewTextChanged()
		{
			// Model changes from another thread are re-run on the UI thread.
			if (!XObject.OnUIThread)
			{
				XObject.PostToUIThread(OnXViewTextChanged);
				return;
			}

			if (!XLog.Assert(!_inTextChangeHandler))
				return;
			// Setting _editText.Text raises TextChanged. The flag makes _editText_TextChanged
			// ignore that event, so the text is not written back to the model.
			_inTextChangeHandler = true;
			try
			{
				var text = _xTextEditView.Text;
				// Leaves the control alone when the text is already equal, which also keeps the
				// caret where it is.
				if (_editText.Text != text)
				{
					_editText.Text = text;
					// For numeric input, the caret is moved to the end of the new text.
					if (_editText.InputType == Android.Text.InputTypes.ClassNumber)
						_editText.SetSelection(_editText.Text.Length);
				}
			}
			finally
			{
				_inTextChangeHandler = false;
			}
		}

		protected void OnViewBackColorChanged()
		{
		}
		protected void OnViewForeColorChanged()
		{
			_editText.SetTextColor(this.XView.ForeColor.ToAndroidColor());
		}
		protected void OnViewFontChanged()
		{
			AndroidBaseView.SetTextViewFontProperties(_editText, this._xTextEditView.Font);
		}

		protected override void OnXViewPropertyChanged(string propertyName)
		{
			if (propertyName == "WordWrap")
			{
				OnXViewWordWrapChanged();
				return;
			}
			if (propertyName == "TextAlign")
			{
				OnXViewTextAlignChanged();
				return;
			}
			if (propertyName == "ReadOnly")
			{
				OnXViewReadOnlyChanged();
				return;
			}
			if (propertyName == "SingleLine")
			{
				OnXViewSingleLineChanged();
				return;
			}
			if (propertyName == "InputType")
			{
				OnXViewInputTypeChanged();
				return;
			}
			// Sentence capitalisation is part of the input-type flags, so it goes through the same
			// rebuild.
			if (propertyName == "CapitaliseSentences")
			{
				OnXViewInputTypeChanged();
				return;
			}
			if (propertyName == "MaxTextLength")
			{
				OnXViewMaxTextLengthChanged();
				return;
			}
			if (propertyName == "CaretPosition")
			{
				OnXViewCaretPositionChanged();
				return;
			}
			if (propertyName == "SelectionLength")
			{
				OnXViewSelectionLengthChanged();
				return;
			}
			if (propertyName == "EmptyTextMessage")
			{
				OnXViewEmptyTextMessageChanged();
				return;
			}
			base.OnXViewPropertyChanged(propertyName);
		}

		protected virtual void OnXViewWordWrapChanged()
		{
			UpdateEditTextProps();
		}
		protected virtual void OnXViewTextAlignChanged()
		{
			var gravity = AndroidBaseView.GravityFromAlignment(_xTextEditView.TextAlign);
			_editText.Gravity = gravity;
		}
		protected virtual void OnXViewReadOnlyChanged()
		{
			SetReadOnly(_xTextEditView.ReadOnly);
		}
		private void SetReadOnly(bool readOnly)
		{
			// A null key listener blocks keyboard input; the flag is also passed to the custom
			// control.
			_editText.KeyListener = readOnly ? null : _saveKeyListener;
			_editText.CustomReadOnly = readOnly;
			UpdateEditTextProps();
		}
		protected virtual void OnXViewSingleLineChanged()
		{
			UpdateEditTextProps();
		}
		protected virtual void OnXViewInputTypeChanged()
		{
			UpdateEditTextProps();
		}
		protected virtual void OnXViewMaxTextLengthChanged()
		{
			_editText.SetMaxTextLength(_xTextEditView.MaxTextLength);
		}
		protected virtual void OnXViewCaretPositionChanged()
		{
			UpdateControlSelection();
		}
		protected virtual void OnXViewSelectionLengthChanged()
		{
			UpdateControlSelection();
		}
		private void UpdateControlSelection()
		{
			try
			{
				int iSelStart = _xTextEditView.CaretPosition;
				// Clamping example: a caret at 10 in a 6-character text becomes 6. A selection
				// length of 5 from caret 4 becomes 2, giving SetSelection(4, 6).
				if (iSelStart < 0)
					iSelStart = 0;
				else if (iSelStart > _editText.Length())
					iSelStart = _editText.Length();

				int iSelLength = _xTextEditView.SelectionLength;
				int maxCharsAvailable = _editText.Length() - iSelStart;
				if (iSelLength < 0)
					iSelLength = 0;
				else if (iSelLength > maxCharsAvailable)
					iSelLength = maxCharsAvailable;

				_editText.SetSelection(iSelStart, iSelStart + iSelLength);
			}
			catch (Exception exc)
			{
				// Any exception from reading or setting the selection is logged here rather than
				// passed to the caller.
				XLog.Error(exc);
			}
		}
		protected virtual void OnXViewEmptyTextMessageChanged()
		{
			_editText.Hint = _xTextEditView.EmptyTextMessage;
		}
		void OnXViewKeyDown(object sender, XKeyEventArgs e)
		{
			if (_appendingText)
				return;

			var eventArgs = new XViewUIEventArgs(_xTextEditView, XViewUIEventType.KeyDown, e.Key);
			eventArgs.Handled = false;
			_xTextEditView.Notify(eventArgs);
			// The key is suppressed when a model handler marks the event as handled.
			e.SuppressKey = eventArgs.Handled;
		}

		void _editText_SelectionChanged(object sender, EventArgs e)
		{
			// Read before CaretPosition is set, since that pushes the old length back to the control.
			int selectionEnd = _editText.SelectionEnd;
			_xTextEditView.CaretPosition = _editText.SelectionStart;
			_xTextEditView.SelectionLength = selectionEnd - _editText.SelectionStart;
		}

		void _editText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
		{
			// Ignores text changes that the model itself pushed in.
			if (_inTextChangeHandler)
				return;

			_xTextEditView.Text = e.Text.ToString();
		}

		protected void UpdateEditTextProps()
		{
			if (_editText == null)
				return;		// Avoiding crash when the native control is still being constructed.

			// Number input: numeric class, single line, and horizontal scrolling always on
			// regardless of WordWrap.
			if (_xTextEditView.InputType == XTextEditInputType.Number)
			{
				_editText.InputType = Android.Text.InputTypes.ClassNumber;
				_editText.SetSingleLine(true);
				_editText.SetLines(1);
				_editText.SetHorizontallyScrolling(true);
				_editText.ImeOptions = Android.Views.InputMethods.ImeAction.Done;
			}
			else if (_xTextEditView.InputType == XTextEditInputType.TextUri)
			{
				_editText.InputType = Android.Text.InputTypes.TextVariationUri;
				_editText.SetSingleLine(true);
				_editText.SetLines(1);
				_editText.SetMaxLines(Int32.MaxValue);
				_editText.SetHorizontallyScrolling(!_xTextEditView.WordWrap);
				_editText.ImeOptions = Android.Views.InputMethods.ImeAction.Done;
			}
			else
			{
				// Any other input type fails this assertion and is then treated as plain text.
				XLog.Assert(_xTextEditView.InputType == XTextEditInputType.Text, "Unsupported Input Type: {0}", _xTextEditView.InputType);
				// Casting 0 to InputTypes means no capitalisation flag is added.
				var capitalizeSentences = _xTextEditView.CapitaliseSentences ? Android.Text.InputTypes.TextFlagCapSentences : (Android.Text.InputTypes)0;
				if (_xTextEditView.SingleLine)
				{
					_editText.InputType = Android.Text.InputTypes.ClassText | capitalizeSentences | Android.Text.InputTypes.TextFlagNoSuggestions;
					_editText.SetSingleLine(true);
					_editText.SetLines(1);
					_editText.SetMaxLines(Int32.MaxValue);
					_editText.SetHorizontallyScrolling(!_xTextEditView.WordWrap);
					_editText.ImeOptions = Android.Views.InputMethods.ImeAction.Done;
				}
				else
				{
					_editText.InputType = Android.Text.InputTypes.ClassText | capitalizeSentences | Android.Text.InputTypes.TextFlagNoSuggestions | Android.Text.InputTypes.TextFlagMultiLine;
					_editText.SetSingleLine(false);
					_editText.SetMaxLines(Int32.MaxValue);
					_editText.SetHorizontallyScrolling(!_xTextEditView.WordWrap);
					_editText.ImeOptions = Android.Views.InputMethods.ImeAction.Done;
				}
			}
		}

		private XTextEditView _xTextEditView;
		private XLibAndroid.Controls.CustomEditText _editText;
		private Android.Text.Method.IKeyListener _saveKeyListener;
		private bool _inTextChangeHandler;
		private bool _appendingText;
	}
}
