using System;
using System.Drawing;
using XLib.Drawing;
using XLib.Native.Views;

namespace XLib.Views
{
   /// <summary>
   /// An abstract implementation of a Text edit box, useful for quick-and-simple
   /// text entry.
	/// </summary>
	public class XTextEditView : XView
	{
      protected INativeTextEditView _nativeTextEditView;

      public event EventHandler TextChanged;  // State change notification.

      public XTextEditView( string name, string text )
         : base(name)
      {
         // A null text is stored as empty.
         Text = text ?? "";

         // Default borders.
			Borders = new XThickness(0, 0, 0, 1);
         BorderColor = Color.DarkGray;
      }

      public override INativeView NativeView
      {
         get
         {
            // The native control is created on first access and reused afterwards.
            if (_nativeTextEditView == null)
            {
               _nativeTextEditView = XPlatform.NativeViews.CreateTextEditView(this);
            }
            return _nativeTextEditView;
         }
      }

      //----------------------------------------------------------------
      /// <summary>
      /// Word Wrap:      True to wrap long text onto multiple lines, or false
      /// to show single lines only (with a horizontally scrolling view).
      /// </summary>
      public bool WordWrap
		{
			get
			{
            return BoolProperty("WordWrap", false);
			}
			set
			{
				SetProperty("WordWrap", value);
			}
		}

      //----------------------------------------------------------------
      /// <summary>
      /// Text Align
      /// </summary>
      public XContentAlignment TextAlign
		{
			get
			{
            return GetProperty("TextAlign", XContentAlignment.TopLeft);
			}
			set
			{
				SetProperty("TextAlign", value);
			}
		}

      //----------------------------------------------------------------
      /// <summary>
      /// Read Only
      /// </summary>
      public bool ReadOnly
		{
			get
			{
            return BoolProperty("ReadOnly", false);
			}
			set
			{
				SetProperty("ReadOnly", value);
			}
		}

      //----------------------------------------------------------------
      /// <summary>
      /// Single Line
      /// </summary>
      public bool SingleLine
		{
			get
			{
            return BoolProperty("SingleLine", false);
			}
			set
			{
				SetProperty("SingleLine", value);
			}
		}

      /// <summary>
      /// Controls which type of virtual keyboard is displayed on mobile devices
      /// and which punctuation keys are shown on the primary text entry keyboad.
      /// </summary>
		public XTextEditInputType InputType
		{
			get
			{
            return GetProperty("InputType", XTextEditInputType.Text);
			}
			set
			{
				SetProperty("InputType", value);
			}
		}


		/// <summary>
		/// Capitalise Sentences
		/// 
		/// Enables mobile app to automatically capitalise sentences on the
		/// virtual keyboard used when editing the box.
		/// </summary>
		public bool CapitaliseSentences
		{
			// There is no setter, so this is read-only here and returns true unless the property
			// has been set elsewhere.
			get
			{
            return BoolProperty("CapitaliseSentences", true);
			}
		}

      //----------------------------------------------------------------
      /// <summary>
      /// The maximim number of characters that the text box will hold.
      /// Default is 10,000, set to zero to disable the check completely.
      /// </summary>
      public int MaxTextLength
		{
			get
			{
            return IntProperty("MaxTextLength", 10000);
			}
			set
			{
				SetProperty("MaxTextLength", value);
			}
		}

      //----------------------------------------------------------------
      /// <summary>
      /// Starting offset of the carat/cursor for the next text insertion.
      /// </summary>
      public int CaretPosition
		{
			get
			{
            return IntProperty("CaretPosition", 0);
			}
			set
			{
				SetProperty("CaretPosition", value);
			}
		}

      //----------------------------------------------------------------
      /// <summary>
      /// Number of characters currently selected.  Set to 0 to deselect.  Must
      /// be positive or zero.
      /// </summary>
      public int SelectionLength
		{
			get
			{
            return IntProperty("SelectionLength", 0);
			}
			set
			{
				SetProperty("SelectionLength", value);
			}
		}

      public string EmptyTextMessage
      {
         get
         {
            // Always reads from the string lookup and has no setter.
            return GetString("", "EmptyTextMessage");
         }
      }

      public override void Clear()
      {
         // Clearing empties the text. Children and properties are left alone.
         Text = "";
      }

      protected override void OnTextChanged()
      {
         // Base handling runs before subscribers are notified, so handlers see the updated state.
         base.OnTextChanged();

         if( this.TextChanged != null)
         {
            this.TextChanged( this, EventArgs.Empty );
         }
      }
   }
}
