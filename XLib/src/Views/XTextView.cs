using XLib.Views;
using XLib.Drawing;
using XLib.Native.Views;

namespace XLib.Views
{
   public class XTextView : XView
	{
      protected INativeTextView _nativeTextView;
		public XTextView()
         : this(null, null)
		{
		}

		public XTextView(string text)
			: this(null, text)
		{ }

		public XTextView(string name, string text)
         : base(name)
      {
			// Unlike the edit view, a null text is passed through unchanged.
			Text = text;

         PaddingAll = 3;
      }

      public override INativeView NativeView
      {
         get
         {
            // The native control is created on first access and reused afterwards.
            if (_nativeTextView == null)
            {
               _nativeTextView = XPlatform.NativeViews.CreateTextView(this);
            }
            return _nativeTextView;
         }
      }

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

      /// <summary>
      /// True to allow long text to wrap onto multiple lines. Or false to show
      /// only single lines of text, perhaps followed by horizontal scroll buttons/area.
      /// </summary>
      public bool WordWrap
		{
			get
			{
            return BoolProperty("WordWrap", true);
			}
			set
			{
				SetProperty("WordWrap", value);
			}
		}

      /// <summary>
      /// Setting this to true allows compressing the vertical lines together more tightly.
      /// Useful for vertical centering of text blocks.
      /// </summary>
      public bool OmitAscenderSpace
      {
         get
         {
            return BoolProperty("OmitAscenderSpace", false);
         }
         set
         {
            SetProperty("OmitAscenderSpace", value);
         }
      }

      /// <summary>
      /// Setting this to true allows compressing the vertical lines together more tightly.
      /// Useful for vertical centering of text blocks.
      /// </summary>
      public bool OmitDescenderSpace
      {
         get
         {
            return BoolProperty("OmitDescenderSpace", false);
         }
         set
         {
            SetProperty("OmitDescenderSpace", value);
         }
      }

      public int TextShadowSize
      {
         get
         {
            return IntProperty("TextShadowSize", 0);
         }
         set
         {
            SetProperty("TextShadowSize", value);
         }
      }

      //------------------------------------------------------------------------------
      // Property/Style change notifications...

      protected override void OnPropertyChanged(string propertyName)
      {
         // Subclass hooks run before the base notification. Layout or repaint requests run after
         // it.
         if (propertyName == "WordWrap")
         {
            OnWordWrapChanged();
         }
         else if (propertyName == "TextAlign")
         {
            OnTextAlignChanged();
         }
         else if( propertyName == "OmitAscenderSpace" )
         {
            OnOmitAscenderSpaceChanged();
         }
         else if (propertyName == "OmitDescenderSpace")
         {
            OnOmitDescenderSpaceChanged();
         }
         else if (propertyName == "TextShadowSize")
         {
            OnTextShadowSizeChanged();
         }

         base.OnPropertyChanged(propertyName);
   
         // These properties change the text's measured size, so the view needs a new layout.
         if (propertyName == "WordWrap"
            || propertyName == "TextAlign"
            || propertyName == "OmitAscenderSpace"
            || propertyName == "OmitDescenderSpace"
            )
         {
            // Properties that re-layout the text view:
            RequiresLayout();
         }
         else if (propertyName == "TextShadowSize")
			{
				// The shadow size only affects drawing, so a repaint is enough and no layout is
				// requested.
				Invalidate();
			}
   
      }

      protected virtual void OnWordWrapChanged()
      {
      }

      protected virtual void OnTextAlignChanged()
      {
		}

      protected virtual void OnOmitAscenderSpaceChanged()
      {
      }

      protected virtual void OnOmitDescenderSpaceChanged()
      {
      }

      protected virtual void OnTextShadowSizeChanged()
      {
      }
	}
}
