/*
 * Implements a numeric up/down control as one table row: an editable number box, a minus button,
 * an optional increment label and a plus button. Value, range, increment, prefix, suffix and
 * read-only state are stored as named properties. Each change reaches OnPropertyChanged, which
 * routes it to an On...Changed handler that clamps the value, refreshes the texts or recomputes
 * the edit box size. Typed text is parsed back into Value. The buttons either step by Increment or
 * jump along an optional list of stops. Some handlers check _txtValue for null because property
 * changes can arrive before Create has built the child views.
 */
using System;

using XLib.Drawing;

namespace XLib.Views
{
	public class XNumericUpDown : XTableLayoutView
	{

		private XTableLayoutView _valueLayout;
		private XTextEditView _txtValue;
		private XView _btnMinus;
		private XTextView _txtIncrement;
		private XView _btnPlus;
		/// <summary>
		/// These are the cells that UpdateValueTextView and UpdateIncrementTextView fill with their
		/// view, or empty to hide it.
		/// </summary>
		private int _colNumValue, _colNumIncrement;
		/// <summary>
		/// Captured from the fresh text box so OnReadOnlyChanged can restore the borders after
		/// read-only mode removes them.
		/// </summary>
		private XThickness _defaultBorders;
		/// <summary>
		/// Optional stops used by the buttons instead of Increment; null or empty means stepping by
		/// Increment. Both button searches assume the stops are in ascending order.
		/// </summary>
		private long[]? _valueList;

		public event EventHandler<EventArgs>? ValueChanged;


		public XNumericUpDown(string name) : base(name)
		{
			Create();
		}

		private void Create()
		{
			SuspendLayout();
			ColumnCount = 4;
			DefaultCellAlignment = XTableCellAlignment.MiddleLeft;

			// The text box sits inside a one-cell layout so that background, margins and padding
			// apply around it; ValueBackColor colours both the layout and the box.
			_valueLayout = (XTableLayoutView)Add(new XTableLayoutView("ValueLayout"));
			_valueLayout.RowCount = 1;
			_valueLayout.ColumnCount = 1;
			_valueLayout.FillParent = true;
			_valueLayout.SetCellAlignment(0, 0, XTableCellAlignment.MiddleCenter);

			_colNumValue = 0;
			_txtValue = (XTextEditView)_valueLayout.Add(new XTextEditView(Name + "Value", "[Value]"));
			_txtValue.InputType = XTextEditInputType.Number;
			_txtValue.SingleLine = true;
			_txtValue.TextChanged += _txtValue_TextChanged;

			_defaultBorders = _txtValue.Borders;

			_btnMinus = Add(NewButton(Name + "Minus", "-"));
			_btnMinus.Click += _btnMinus_Click;

			_txtIncrement = (XTextView)Add(new XTextView(Name + "Increment", "[Inc]"));
			_colNumIncrement = 2;

			_btnPlus = Add(NewButton(Name + "Plus", "+"));
			_btnPlus.Click += _btnPlus_Click;

			// These setters write straight to the child views and are not stored as properties.
			ValueTextAlign = XContentAlignment.MiddleLeft;
			ValueTextWidthFillParent = true;
			ValueBackColor = BackColor;
			// The margin and padding scale with the font size, e.g. a DefaultFontSize of 15 gives
			// (int)7.5 = 7.
			ValueMargins = new XThickness(0, 0, (int)(DefaultFontSize/2f), 0);
			ValuePadding = new XThickness((int)(DefaultFontSize/2f), 0);
			Padding = new XThickness(0, 0, 0, 0);

			// Each handler runs once here so the children reflect the default property values,
			// which never raised a change event; the single ResumeLayout then applies all of it.
			OnFontChanged();
			OnWidthFillParentChanged();
			UpdateValueTextView();
			OnShowIncrementChanged();
			OnReadOnlyChanged();
			ResumeLayout();
		}

		/// <summary>
		/// Overridable factory for the minus and plus buttons; Create only relies on the returned
		/// view raising Click.
		/// </summary>
		protected virtual XView NewButton(string name, string text)
		{
			
			return new XButtonView(name, text)
			{
				SquareButton = true
			};
		}

		public override void Focus()
		{
			base.Focus();
			_txtValue.Focus();
		}

		public virtual long DefaultValue => 0;
		/// <summary>
		/// Setting this goes through OnPropertyChanged to OnValueChanged, which clamps the value
		/// into range and raises ValueChanged.
		/// </summary>
		public long Value
		{
			get => LongProperty("Value", DefaultValue);
			set => SetProperty("Value", value);
		}

		public virtual bool DefaultShowValue => true;
		/// <summary>
		/// Read-only here; UpdateValueTextView uses it to decide whether column 0 holds the value
		/// layout at all.
		/// </summary>
		public bool ShowValue => BoolProperty("ShowValue", DefaultShowValue);

		public virtual long DefaultIncrement => 1;
		public long Increment
		{
			get => LongProperty("Increment", DefaultIncrement);
			set => SetProperty("Increment", value);
		}

		public virtual bool DefaultShowIncrement => false;
		public bool ShowIncrement
		{
			get => BoolProperty("ShowIncrement", DefaultShowIncrement);
			set => SetProperty("ShowIncrement", value);
		}

		public virtual long DefaultMinValue => 0;
		public long MinValue
		{
			get => LongProperty("MinValue", DefaultMinValue);
			set => SetProperty("MinValue", value);
		}

		public virtual long DefaultMaxValue => 100;
		public long MaxValue
		{
			get => LongProperty("MaxValue", DefaultMaxValue);
			set => SetProperty("MaxValue", value);
		}

		public virtual string DefaultValuePrefix => "";
		public string ValuePrefix => StringProperty("ValuePrefix", DefaultValuePrefix);

		public virtual string DefaultValueSuffix => "";
		public string ValueSuffix
		{
			get => StringProperty("ValueSuffix", DefaultValueSuffix);
			set => SetProperty("ValueSuffix", value);
		}

		public virtual bool DefaultReadOnly => false;
		public bool ReadOnly
		{
			get => BoolProperty("ReadOnly", DefaultReadOnly);
			set => SetProperty("ReadOnly", value);
		}

		public XContentAlignment ValueTextAlign { set => _txtValue.TextAlign = value; }

		public bool ValueTextWidthFillParent { set => _txtValue.WidthFillParent = value; }

		public System.Drawing.Color ValueBackColor { set 
			{ 
				_valueLayout.BackColor = value;
				_txtValue.BackColor = value;
			}
		}

		public XThickness ValueMargins { set => _valueLayout.Margins = value; }

		public XThickness ValuePadding { set => _valueLayout.Padding = value; }

		public long[]? ValueList { set => _valueList = value; }


		/// <summary>
		/// Parses the typed text; a valid, in-range number becomes Value. For example, with Min 0
		/// and Max 100, typing 150 leaves Value unchanged and turns the box pink.
		/// </summary>
		private void _txtValue_TextChanged(object? sender, EventArgs e)
		{
			long value = 0;
			bool isValid = CurrentTextToValue(ref value);
			if (isValid)
			{
				// Writing only on a difference keeps typed text that already equals Value from
				// running OnValueChanged again.
				if (Value != value)
				{
					Value = value;
				}
			}
			// Read-only text carries thousand separators that do not parse, and is never typed.
			SetErrorState(!isValid && !ReadOnly);
		}

		private void SetErrorState(bool errorState)
		{
			if (errorState)
			{
				_txtValue.BackColor = System.Drawing.Color.LightPink;
			}
			else
			{
				_txtValue.BackColor = BackColor;
			}
		}

		/// <summary>
		/// With stops, scans from the last index down to 1 for the first stop below the current
		/// value, falling back to index 0. With {10,20,50} and Value 35, 50 fails and 20 is picked;
		/// with Value 15, neither 50 nor 20 qualifies, so the result is 10. Without stops, Value 3,
		/// Increment 5 and Min 0 give Math.Max(0, -2) = 0.
		/// </summary>
		private void _btnMinus_Click(object? sender, EventArgs e)
		{
			long value = Value;
			long selectedValue;
			if (_valueList != null && _valueList.Length > 0)
			{
				selectedValue = _valueList[0];
				for (int i = _valueList.Length-1; i > 0 ; i--)
				{
					if (value > _valueList[i])
					{
						selectedValue = _valueList[i];
						break;
					}
				}
			}
			else
			{
				selectedValue = Math.Max(MinValue, Value - Increment);
			}
			Value = selectedValue;

			_txtValue.Focus();
			XPlatform.Native.HideSoftKeyboard();
		}

		/// <summary>
		/// Mirrors the minus button: takes the first stop above the current value, else the last
		/// stop. With {10,20,50} and Value 35, the result is 50. Without stops, the result is
		/// capped at MaxValue.
		/// </summary>
		private void _btnPlus_Click(object? sender, EventArgs e)
		{
			long value = Value;
			long selectedValue;
			if (_valueList != null && _valueList.Length > 0)
			{
				selectedValue = _valueList[_valueList.Length - 1];
				for (int i = 0; i < _valueList.Length; i++)
				{
					if (value < _valueList[i])
					{
						selectedValue = _valueList[i];
						break;
					}
				}
			}
			else
			{
				selectedValue = Math.Min(MaxValue, Value + Increment);
			}
			Value = selectedValue;

			_txtValue.Focus();
			XPlatform.Native.HideSoftKeyboard();
		}

		/// <summary>
		/// Enabled is copied to every child before the base handler runs.
		/// </summary>
		protected override void OnEnabledChanged()
		{
			_txtValue.Enabled = Enabled;
			_btnMinus.Enabled = Enabled;
			_txtIncrement.Enabled = Enabled;
			_btnPlus.Enabled = Enabled;

			base.OnEnabledChanged();
		}

		/// <summary>
		/// Returns early while the children do not exist yet; Create calls this itself once they
		/// do.
		/// </summary>
		protected override void OnFontChanged()
		{
			if (_txtValue == null)
			{
				return;
			}

			base.OnFontChanged();

			_txtValue.Font = Font;
		}

		protected void OnWidthFillParentChanged()
		{
			SuspendLayout();

			SetColumnWidth(0, WidthFillParent ? -2f : -1f);

			ResumeLayout();
		}

		/// <summary>
		/// Routes each stored property to its handler; the base call always runs after the local
		/// handling.
		/// </summary>
		protected override void OnPropertyChanged(string propertyName)
		{
			if (propertyName == "Name")
			{
				if (_txtValue != null)
				{
					// Only rename child views if this view has already been created (avoid InitializeProperty() during construction)
					_txtValue.Name = Name + "Value";
					_btnMinus.Name = Name + "Minus";
					_btnPlus.Name = Name + "Plus";
				}
			}
			else if (propertyName == "WidthFillParent")
			{
				OnWidthFillParentChanged();
			}
			else if (propertyName == "Value")
			{
				OnValueChanged();
			}
			else if (propertyName == "Increment")
			{
				OnIncrementChanged();
			}

			else if (propertyName == "ShowIncrement")
			{
				OnShowIncrementChanged();
			}
			else if (propertyName == "MinValue")
			{
				OnMinValueChanged();
			}
			else if (propertyName == "MaxValue")
			{
				OnMaxValueChanged();
			}
			else if (propertyName == "ValuePrefix")
			{
				OnValuePrefixChanged();
			}
			else if (propertyName == "ValueSuffix")
			{
				OnValueSuffixChanged();
			}
			else if (propertyName == "ReadOnly")
			{
				OnReadOnlyChanged();
			}
			base.OnPropertyChanged(propertyName);
		}

		/// <summary>
		/// An out-of-range value is clamped and written back, which re-enters through
		/// OnPropertyChanged and takes the else branch. That branch updates the text and raises
		/// ValueChanged once, with the clamped value. For example, with Min 0 and Max 100, setting
		/// 150 logs a warning, stores 100, shows "100" and raises no event for 150. If MinValue is
		/// greater than MaxValue, nothing is clamped.
		/// </summary>
		protected virtual void OnValueChanged()
		{
			long value = Value;
			if ((value < MinValue || value > MaxValue) && MinValue <= MaxValue)
			{
				XLog.Warning("Value ({0}) outside of Min/Max range ({1}/{2})", value, MinValue, MaxValue);

				if (value < MinValue)
				{
					value = MinValue;
				}
				else
				{
					value = MaxValue;
				}

				// Trigger the recursive "property changed" event handler:
				Value = value;
			}
			else
			{
				UpdateValueTextView();

				ValueChanged?.Invoke(this, EventArgs.Empty);
			}
			// Any accepted value clears the pink error background.
			SetErrorState(false);
		}

		protected virtual void OnIncrementChanged()
		{
			UpdateIncrementTextView();
		}

		protected virtual void OnShowIncrementChanged()
		{
			UpdateIncrementTextView();
		}

		/// <summary>
		/// The width is recomputed first, then the current value is re-checked against the new
		/// bounds.
		/// </summary>
		protected virtual void OnMinValueChanged()
		{
			UpdateValueMinimumContentWidth();
			// OnValueChanged clamps a value that the new range leaves outside.
			if ((Value < MinValue || Value > MaxValue) && MinValue <= MaxValue)
				OnValueChanged();
		}

		protected virtual void OnMaxValueChanged()
		{
			UpdateValueMinimumContentWidth();
			if ((Value < MinValue || Value > MaxValue) && MinValue <= MaxValue)
				OnValueChanged();
		}

		/// <summary>
		/// The prefix appears in both texts and counts towards the minimum width, so all three are
		/// refreshed.
		/// </summary>
		protected virtual void OnValuePrefixChanged()
		{
			UpdateValueTextView();
			UpdateIncrementTextView();
			UpdateValueMinimumContentWidth();
		}

		protected virtual void OnValueSuffixChanged()
		{
			UpdateValueTextView();
			UpdateIncrementTextView();
			UpdateValueMinimumContentWidth();
		}

		/// <summary>
		/// Read-only mode drops the borders and switches the text to the grouped N0 format through
		/// UpdateValueTextView.
		/// </summary>
		protected virtual void OnReadOnlyChanged()
		{
			_txtValue.ReadOnly = ReadOnly;
			_txtValue.Borders = ReadOnly ? new XThickness(0) : _defaultBorders;

			UpdateValueTextView();
		}


		/// <summary>
		/// The skip matters because typing sets Value, which calls back here. For example, typed
		/// "05" parses to 5, equal to Value, so the user's text stays as typed.
		/// </summary>
		private void UpdateValueTextView()
		{
			// While editing, do not overwrite text that already shows the current value.
			bool doUpdateText = true;
			if (_txtValue.Focused)
			{
				long visibleTextValue = 0;
				if (CurrentTextToValue(ref visibleTextValue))
				{
					if (visibleTextValue == Value)
					{
						doUpdateText = false;
					}
				}
			}

			if (doUpdateText)
			{
				SuspendLayout();

				SetCellView(0, _colNumValue, ShowValue ? _valueLayout : null);

				if (ReadOnly)
				{
					// Value with thousand separators, prefix and suffix:
					_txtValue.Text = ValuePrefix + Value.ToString("N0") + ValueSuffix;
				}
				else
				{
					// Plain value with prefix and suffix:
					_txtValue.Text = ValuePrefix + Value.ToString() + ValueSuffix;
				}

				ResumeLayout();
			}
		}

		/// <summary>
		/// The increment label always uses N0 with the prefix and suffix. For example, Increment
		/// 1000 with suffix " ms" reads "1,000 ms" under a culture that groups with commas. When
		/// ShowIncrement is false, column 2 is emptied.
		/// </summary>
		private void UpdateIncrementTextView()
		{
			SuspendLayout();

			SetCellView(0, _colNumIncrement, ShowIncrement ? _txtIncrement : null);
			_txtIncrement.Text = $"{ValuePrefix}{Increment:N0}{ValueSuffix}";

			ResumeLayout();
		}

		/// <summary>
		/// Removes at most one leading prefix and one trailing suffix, then requires a long within
		/// MinValue..MaxValue. The ref value is written only on success. For example, with prefix
		/// "$", Min 0 and Max 100, "$42" yields 42 and true, while "$142" yields false. Any
		/// exception also counts as invalid.
		/// </summary>
		private bool CurrentTextToValue(ref long value)
		{
			bool isValid = true;
			try
			{
				string currentText = _txtValue.Text;

				// First stip any prefix
				if (ValuePrefix.Length > 0 && currentText.StartsWith(ValuePrefix))
				{
					currentText = currentText.Substring(ValuePrefix.Length);
				}

				// Next, strip any unit
				if (ValueSuffix.Length > 0 && currentText.EndsWith(ValueSuffix))
				{
					currentText = currentText.Substring(0, currentText.Length-ValueSuffix.Length);
				}

				if (!long.TryParse(currentText, out long textValue))
				{
					// Current text is not a valid number
					isValid = false;
				}
				else if (textValue < MinValue || textValue > MaxValue)
				{
					// Current text is beyond Min/Max value
					isValid = false;
				}
				else
				{
					value = textValue;
				}
			}
			catch
			{
				isValid = false;
			}

			return isValid;
		}

		/// <summary>
		/// The width is the larger of the measured min and max texts, each with prefix, suffix and
		/// one extra "0". MaxTextLength counts the N0 forms, separators included; for example, Min
		/// 0 and Max 100000 give max(1, 7) = 7 plus the prefix and suffix lengths. A layout is
		/// requested only when a value actually changed, and errors are logged, not thrown.
		/// </summary>
		private void UpdateValueMinimumContentWidth()
		{
			// Calculate the minimum width of the text edit box in order to display the min/max value
			try
			{
				string minValueString = MinValue.ToString("N0");
				string maxValueString = MaxValue.ToString("N0");
				// Add one digit (0) as margin in the visible character count
				string marginText = ValuePrefix + ValueSuffix + "0";

				bool isRequireLayout = false;

				int minMinContentWidth = XPlatform.MeasureText(Font, minValueString + marginText, wordWrap: false).Width;
				int maxMinContentWidth = XPlatform.MeasureText(Font, maxValueString + marginText, wordWrap: false).Width;
				int minimumContentWidth = Math.Max(minMinContentWidth, maxMinContentWidth);
				if (_txtValue.MinimumContentWidth != minimumContentWidth)
				{
					_txtValue.MinimumContentWidth = minimumContentWidth;
					isRequireLayout = true;
				}

				int maxTextLength = Math.Max(minValueString.Length, maxValueString.Length) + ValuePrefix.Length + ValueSuffix.Length;
				if (_txtValue.MaxTextLength != maxTextLength)
				{
					_txtValue.MaxTextLength = maxTextLength;
					isRequireLayout = true;
				}

				if (isRequireLayout)
				{
					RequiresLayout();
				}
			}
			catch (Exception ex)
			{
				XLog.Error(ex);
			}
		}

		/// <summary>
		/// Shows or hides the minus button, increment label and plus button together, clearing
		/// GoneWhenNotVisible on each of them first on every call.
		/// </summary>
		public void ShowButtons(bool show)
		{
			_btnMinus.GoneWhenNotVisible = false;
			_txtIncrement.GoneWhenNotVisible = false;
			_btnPlus.GoneWhenNotVisible = false;

			_btnMinus.Visible = show;
			_txtIncrement.Visible = show;
			_btnPlus.Visible = show;
		}

	}
}
