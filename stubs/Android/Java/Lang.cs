// Stand-in for the Android platform (Xamarin.Android API): java.lang types the backend names.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Java.Lang
{
	/// <summary>Base of every Java-peered type; here a plain managed object.</summary>
	public class Object : IDisposable
	{
		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		/// <summary>
		/// Does nothing in this stub, whereas Xamarin.Android's Java.Lang.Object releases its
		/// reference to the Java peer on dispose.
		/// </summary>
		protected virtual void Dispose (bool disposing)
		{
		}
	}

	public sealed class Class : Object
	{
		internal readonly Type Type;

		Class (Type type)
		{
			Type = type;
		}

		public static Class FromType (Type type)
		{
			return new Class (type);
		}

		/// <summary>
		/// Gives the .NET full type name, while Xamarin.Android's Class.Name gives the Java class
		/// name.
		/// </summary>
		public string Name { get { return Type.FullName; } }
	}

	public interface ICharSequence : IEnumerable<char>
	{
		char CharAt (int index);
		int Length ();
		ICharSequence SubSequenceFormatted (int start, int end);
		string ToString ();
	}

	public sealed class String : Object, ICharSequence
	{
		readonly string _value;

		public String (string value)
		{
			_value = value ?? "";
		}

		public char CharAt (int index) { return _value [index]; }
		public int Length () { return _value.Length; }
		public ICharSequence SubSequenceFormatted (int start, int end) { return new String (_value.Substring (start, end - start)); }
		public override string ToString () { return _value; }
		public IEnumerator<char> GetEnumerator () { return _value.GetEnumerator (); }
		IEnumerator IEnumerable.GetEnumerator () { return GetEnumerator (); }
	}

	public class Exception : System.Exception
	{
		public Exception (string message) : base (message) { }
	}

	public class RuntimeException : Exception
	{
		public RuntimeException (string message) : base (message) { }
	}

	public class IllegalStateException : RuntimeException
	{
		public IllegalStateException (string message) : base (message) { }
	}

	public class IllegalArgumentException : RuntimeException
	{
		public IllegalArgumentException (string message) : base (message) { }
	}

	public class IndexOutOfBoundsException : RuntimeException
	{
		public IndexOutOfBoundsException (string message) : base (message) { }
	}

	public class ClassCastException : RuntimeException
	{
		public ClassCastException (string message) : base (message) { }
	}
}
