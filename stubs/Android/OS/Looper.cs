// Stand-in for the Android platform (Xamarin.Android API): the main looper, Handler and the
// SynchronizationContext that posts to it. The host driver runs the queue.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
	public sealed class Looper : Java.Lang.Object
	{
		static Looper _mainLooper;
		[ThreadStatic] static Looper _threadLooper;

		readonly Thread _thread;
		readonly object _lock = new object ();
		readonly List<Message> _queue = new List<Message> ();
		long _now;
		long _sequence;

		sealed class Message
		{
			public long When;
			public long Sequence;
			public Action Action;
			public Handler Target;
		}

		Looper ()
		{
			_thread = Thread.CurrentThread;
		}

		public static Looper MainLooper { get { return _mainLooper; } }

		public static Looper MyLooper ()
		{
			return _threadLooper;
		}

		public bool IsCurrentThread { get { return Thread.CurrentThread == _thread; } }

		/// <summary>Makes a new main looper on the calling thread (done by the host driver).</summary>
		internal static Looper PrepareMainLooper ()
		{
			var looper = new Looper ();
			_threadLooper = looper;
			_mainLooper = looper;
			return looper;
		}

		internal static void Release (Looper looper)
		{
			if (_threadLooper == looper)
				_threadLooper = null;
			if (_mainLooper == looper)
				_mainLooper = null;
		}

		/// <summary>The looper's clock in milliseconds; moved on only by the host.</summary>
		internal long Now { get { lock (_lock) return _now; } }

		internal void Enqueue (Handler target, Action action, long delayMillis)
		{
			lock (_lock) {
				_queue.Add (new Message {
					When = _now + Math.Max (0, delayMillis),
					Sequence = _sequence++,
					Action = action,
					Target = target
				});
			}
		}

		/// <summary>Runs every message that is due, including those that running ones post.</summary>
		internal int RunDue ()
		{
			int count = 0;
			while (true) {
				Message next = null;
				lock (_lock) {
					foreach (var m in _queue) {
						if (m.When > _now)
							continue;
						if (next == null || m.When < next.When || (m.When == next.When && m.Sequence < next.Sequence))
							next = m;
					}
					if (next != null)
						_queue.Remove (next);
				}
				if (next == null)
					return count;
				next.Action ();
				count++;
			}
		}
	}

	public class Handler : Java.Lang.Object
	{
		readonly Looper _looper;

		public Handler () : this (Looper.MyLooper ())
		{
		}

		public Handler (Looper looper)
		{
			if (looper == null)
				throw new Java.Lang.RuntimeException ("Can't create handler inside thread that has not called Looper.prepare()");
			_looper = looper;
		}

		public Looper Looper { get { return _looper; } }

		public bool Post (Action action)
		{
			_looper.Enqueue (this, action, 0);
			return true;
		}
	}

	/// <summary>SynchronizationContext of the main looper (Xamarin.Android installs one on the UI thread).</summary>
	internal sealed class LooperSynchronizationContext : SynchronizationContext
	{
		readonly Handler _handler;

		public LooperSynchronizationContext (Looper looper)
		{
			_handler = new Handler (looper);
		}

		public override void Post (SendOrPostCallback d, object state)
		{
			_handler.Post (() => d (state));
		}

		public override void Send (SendOrPostCallback d, object state)
		{
			if (_handler.Looper.IsCurrentThread) {
				d (state);
				return;
			}
			using (var done = new ManualResetEventSlim ()) {
				_handler.Post (() => {
					try {
						d (state);
					} finally {
						done.Set ();
					}
				});
				done.Wait ();
			}
		}

		public override SynchronizationContext CreateCopy ()
		{
			return this;
		}
	}

	public static class SystemClock
	{
		public static long UptimeMillis ()
		{
			var looper = Looper.MainLooper;
			return looper != null ? looper.Now : 0;
		}
	}

	public interface IBinder
	{
	}

	public class Binder : Java.Lang.Object, IBinder
	{
	}
}
