// Stand-in for the Android platform (Xamarin.Android API): Log (to the console), DisplayMetrics
// and TypedValue.
using System;

namespace Android.Util
{
	public enum LogPriority
	{
		Debug = 3, Info = 4, Warn = 5, Error = 6, Assert = 7
	}

	public static class Log
	{
		/// <summary>
		/// Android writes to logcat and returns the number of bytes written; this stub prints to
		/// the console, records the line in HostState and returns the length of the formatted line.
		/// </summary>
		public static int WriteLine (LogPriority priority, string tag, string msg)
		{
			string letter = priority == LogPriority.Assert ? "A" : priority.ToString ().Substring (0, 1);
			string line = letter + "/" + tag + ": " + msg;
			Console.WriteLine (line);
			Android.Host.HostState.AddLogLine (line);
			return line.Length;
		}

		public static int Debug (string tag, string msg) { return WriteLine (LogPriority.Debug, tag, msg); }
		public static int Info (string tag, string msg) { return WriteLine (LogPriority.Info, tag, msg); }
		public static int Warn (string tag, string msg) { return WriteLine (LogPriority.Warn, tag, msg); }
		public static int Error (string tag, string msg) { return WriteLine (LogPriority.Error, tag, msg); }
	}

	public enum DisplayMetricsDensity
	{
	}

	public class DisplayMetrics : Java.Lang.Object
	{
		public float Density;
		public DisplayMetricsDensity DensityDpi;
		public float ScaledDensity;
		public int WidthPixels;
		public int HeightPixels;
		public float Xdpi;
		public float Ydpi;
	}

	public enum ComplexUnitType
	{
		Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5
	}

	public static class TypedValue
	{
		public static float ApplyDimension (ComplexUnitType unit, float value, DisplayMetrics metrics)
		{
			switch (unit) {
			case ComplexUnitType.Dip: return value * metrics.Density;
			case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
			case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
			case ComplexUnitType.In: return value * metrics.Xdpi;
			case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
			default: return value;
			}
		}
	}

	public class AndroidRuntimeException : Java.Lang.RuntimeException
	{
		public AndroidRuntimeException (string message) : base (message) { }
	}
}
