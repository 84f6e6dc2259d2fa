// Stand-in for the Android platform (Xamarin.Android API): spanned and editable text, input
// filters, text watchers and input types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Java.Lang;

namespace Android.Text
{
	public enum SpanTypes
	{
		InclusiveInclusive = 18, ExclusiveExclusive = 33, ExclusiveInclusive = 34
	}

	[Flags]
	public enum InputTypes
	{
		Null = 0, ClassText = 1, ClassNumber = 2, MaskClass = 15, TextVariationUri = 16,
		TextFlagCapSentences = 16384, TextFlagMultiLine = 131072, TextFlagNoSuggestions = 524288,
		NumberFlagSigned = 4096, NumberFlagDecimal = 8192
	}

	public interface ISpanned : ICharSequence
	{
		Java.Lang.Object [] GetSpans (int start, int end, Class type);
	}

	public interface ISpannable : ISpanned
	{
		void SetSpan (Java.Lang.Object what, int start, int end, SpanTypes flags);
		void RemoveSpan (Java.Lang.Object what);
	}

	public interface IEditable : ISpannable
	{
		IEditable Append (ICharSequence text);
		IEditable Delete (int st, int en);
		IEditable Replace (int st, int en, ICharSequence text);
		void SetFilters (IInputFilter [] filters);
	}

	public static class EditableExtensions
	{
		public static IEditable Replace (this IEditable self, int st, int en, string text) { return self.Replace (st, en, new Java.Lang.String (text)); }
	}

	public interface IInputFilter
	{
		/// <summary>The replacement for source[start, end) going into dest[dstart, dend), or null to keep it.</summary>
		ICharSequence FilterFormatted (ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
	}

	public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
	{
		public InputFilterLengthFilter (int max)
		{
			Max = max;
		}

		public int Max { get; private set; }

		public ICharSequence FilterFormatted (ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
		{
			int keep = Max - (dest.Length () - (dend - dstart));
			if (keep <= 0)
				return new Java.Lang.String ("");
			if (keep >= end - start)
				return null;
			keep += start;
			if (char.IsHighSurrogate (source.CharAt (keep - 1))) {
				keep--;
				if (keep == start)
					return new Java.Lang.String ("");
			}
			return source.SubSequenceFormatted (start, keep);
		}
	}

	public interface ITextWatcher
	{
		void BeforeTextChanged (ICharSequence s, int start, int count, int after);
		void OnTextChanged (ICharSequence s, int start, int before, int count);
		void AfterTextChanged (IEditable s);
	}

	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs (IEnumerable<char> text, int start, int before, int after)
		{
			Text = text;
			Start = start;
			BeforeCount = before;
			AfterCount = after;
		}

		public IEnumerable<char> Text { get; private set; }
		public int Start { get; private set; }
		public int BeforeCount { get; private set; }
		public int AfterCount { get; private set; }
	}

	public class AfterTextChangedEventArgs : EventArgs
	{
		public AfterTextChangedEventArgs (IEditable editable)
		{
			Editable = editable;
		}

		public IEditable Editable { get; private set; }
	}

	/// <summary>Shared span bookkeeping of SpannableString and SpannableStringBuilder.</summary>
	public abstract class SpannableBase : Java.Lang.Object, ISpannable
	{
		internal sealed class Span
		{
			public Java.Lang.Object What;
			public int Start;
			public int End;
			public SpanTypes Flags;
		}

		internal readonly List<Span> Spans = new List<Span> ();

		internal abstract string Content { get; }

		public char CharAt (int index) { return Content [index]; }
		public int Length () { return Content.Length; }
		public override string ToString () { return Content; }
		public IEnumerator<char> GetEnumerator () { return Content.GetEnumerator (); }
		IEnumerator IEnumerable.GetEnumerator () { return GetEnumerator (); }

		public ICharSequence SubSequenceFormatted (int start, int end)
		{
			// Always gives a SpannableString, even for a SpannableStringBuilder, whose subSequence
			// on Android returns another SpannableStringBuilder.
			var sub = new SpannableString (Content.Substring (start, end - start));
			foreach (var s in Spans)
				if (s.End > start && s.Start < end)
					sub.SetSpan (s.What, System.Math.Max (s.Start, start) - start, System.Math.Min (s.End, end) - start, s.Flags);
			return sub;
		}

		internal Span Find (Java.Lang.Object what)
		{
			foreach (var s in Spans)
				if (s.What == what)
					return s;
			return null;
		}

		/// <summary>
		/// A zero-length ExclusiveExclusive span is stored here, while Android's
		/// SpannableStringBuilder does not keep such a span.
		/// </summary>
		public virtual void SetSpan (Java.Lang.Object what, int start, int end, SpanTypes flags)
		{
			if (start < 0 || end > Length () || start > end)
				throw new IndexOutOfBoundsException ("setSpan (" + start + " ... " + end + ") ends beyond length " + Length ());
			var span = Find (what);
			if (span == null)
				Spans.Add (span = new Span { What = what });
			span.Start = start;
			span.End = end;
			span.Flags = flags;
		}

		public void RemoveSpan (Java.Lang.Object what)
		{
			Spans.RemoveAll (s => s.What == what);
		}

		public Java.Lang.Object [] GetSpans (int start, int end, Class type)
		{
			var found = new List<Java.Lang.Object> ();
			foreach (var s in Spans) {
				if (type != null && !type.Type.IsInstanceOfType (s.What))
					continue;
				// Overlapping, or touching an empty query range or an empty span, as on Android.
				if (s.Start > end || s.End < start)
					continue;
				if (s.Start != s.End && start != end && (s.Start == end || s.End == start))
					continue;
				found.Add (s.What);
			}
			return found.ToArray ();
		}
	}

	public class SpannableString : SpannableBase
	{
		readonly string _text;

		public SpannableString (string source)
		{
			// Null becomes empty text here, where Android's SpannableString throws
			// NullPointerException on a null source; the SpannableStringBuilder constructors do
			// the same.
			_text = source ?? "";
		}

		internal override string Content { get { return _text; } }
	}

	/// <summary>Editable text: every change runs the input filters, moves the spans and tells the text watchers.</summary>
	public class SpannableStringBuilder : SpannableBase, IEditable
	{
		readonly StringBuilder _text = new StringBuilder ();
		IInputFilter [] _filters = new IInputFilter [0];
		/// <summary>
		/// Watchers are kept in this list, not as spans, so a TextWatcher set with SetSpan is never
		/// told of changes, unlike on Android, which notifies watchers attached as spans.
		/// </summary>
		internal readonly List<ITextWatcher> Watchers = new List<ITextWatcher> ();

		public SpannableStringBuilder () : this ("")
		{
		}

		public SpannableStringBuilder (string text)
		{
			_text.Append (text ?? "");
		}

		public SpannableStringBuilder (ICharSequence text) : this (text != null ? text.ToString () : "")
		{
			var spanned = text as SpannableBase;
			if (spanned != null)
				foreach (var s in spanned.Spans)
					SetSpan (s.What, s.Start, s.End, s.Flags);
		}

		internal override string Content { get { return _text.ToString (); } }

		public void SetFilters (IInputFilter [] filters) { _filters = filters ?? new IInputFilter [0]; }

		public IEditable Append (ICharSequence text) { return Replace (Length (), Length (), text); }
		public IEditable Insert (int where, ICharSequence text) { return Replace (where, where, text); }
		public IEditable Insert (int where, string text) { return Insert (where, new Java.Lang.String (text)); }
		public IEditable Delete (int st, int en) { return Replace (st, en, new Java.Lang.String ("")); }
		public IEditable Replace (int st, int en, ICharSequence text) { return Replace (st, en, text, 0, text.Length ()); }

		public IEditable Replace (int st, int en, ICharSequence source, int start, int end)
		{
			if (st < 0 || en > Length () || st > en)
				throw new IndexOutOfBoundsException ("replace (" + st + " ... " + en + ") has end before start or ends beyond length " + Length ());
			foreach (var filter in _filters) {
				var replacement = filter.FilterFormatted (source, start, end, this, st, en);
				if (replacement != null) {
					source = replacement;
					start = 0;
					end = replacement.Length ();
				}
			}
			string insert = source.ToString ().Substring (start, end - start);
			int before = en - st, after = insert.Length;
			if (before == 0 && after == 0)
				return this;
			var watchers = Watchers.ToArray ();
			foreach (var w in watchers)
				w.BeforeTextChanged (this, st, before, after);

			_text.Remove (st, before).Insert (st, insert);
			foreach (var s in Spans.ToArray ()) {
				bool wasEmpty = s.Start == s.End;
				bool startIsPoint = s.Flags == SpanTypes.ExclusiveExclusive || s.Flags == SpanTypes.ExclusiveInclusive;
				bool endIsPoint = s.Flags == SpanTypes.InclusiveInclusive || s.Flags == SpanTypes.ExclusiveInclusive;
				s.Start = MovePoint (s.Start, st, en, after, startIsPoint);
				s.End = MovePoint (s.End, st, en, after, endIsPoint);
				if (s.End < s.Start)
					s.End = s.Start;
				if (!wasEmpty && s.Start == s.End && s.Flags == SpanTypes.ExclusiveExclusive)
					Spans.Remove (s);
			}
			var spanned = source as SpannableBase;
			if (spanned != null)
				foreach (var s in spanned.Spans)
					if (s.End > start && s.Start < end)
						SetSpan (s.What, st + System.Math.Max (s.Start, start) - start, st + System.Math.Min (s.End, end) - start, s.Flags);

			foreach (var w in watchers)
				w.OnTextChanged (this, st, before, after);
			foreach (var w in watchers)
				w.AfterTextChanged (this);
			return this;
		}

		/// <summary>A span bound after an edit of [st, en) replaced by 'after' characters: a "point" bound moves past inserted text, a "mark" stays before it.</summary>
		static int MovePoint (int p, int st, int en, int after, bool isPoint)
		{
			if (p < st)
				return p;
			if (p > en)
				return p + after - (en - st);
			if (p == en)
				return st == en && !isPoint ? st : st + after;
			// st <= p < en: inside the replaced text
			return p == st || !isPoint ? st : st + after;
		}
	}

	public class TextPaint : Android.Graphics.Paint
	{
		public TextPaint () { }
		public TextPaint (Android.Graphics.PaintFlags flags) : base (flags) { }
		public TextPaint (Android.Graphics.Paint p) : base (p) { }
	}
}
