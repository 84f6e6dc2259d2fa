// Stand-in for the Android platform (Xamarin.Android API): SharedPreferences, kept in a static
// store for the life of the process.
using System.Collections.Generic;

namespace Android.Content
{
	public interface ISharedPreferences
	{
		bool Contains (string key);
		ISharedPreferencesEditor Edit ();
		bool GetBoolean (string key, bool defValue);
		float GetFloat (string key, float defValue);
		int GetInt (string key, int defValue);
		long GetLong (string key, long defValue);
		string GetString (string key, string defValue);
	}

	public interface ISharedPreferencesEditor
	{
		void Apply ();
		ISharedPreferencesEditor PutBoolean (string key, bool value);
		ISharedPreferencesEditor PutFloat (string key, float value);
		ISharedPreferencesEditor PutInt (string key, int value);
		ISharedPreferencesEditor PutLong (string key, long value);
		ISharedPreferencesEditor PutString (string key, string value);
	}

	internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
	{
		readonly Dictionary<string, object> _values = new Dictionary<string, object> ();

		public bool Contains (string key)
		{
			lock (_values) return _values.ContainsKey (key);
		}

		public ISharedPreferencesEditor Edit ()
		{
			return new Editor (this);
		}

		T Get<T> (string key, T defValue)
		{
			lock (_values) {
				object value;
				if (!_values.TryGetValue (key, out value) || value == null)
					return defValue;
				if (!(value is T))
					throw new Java.Lang.ClassCastException (value.GetType ().Name + " cannot be cast to " + typeof (T).Name);
				return (T)value;
			}
		}

		public bool GetBoolean (string key, bool defValue) { return Get (key, defValue); }
		public float GetFloat (string key, float defValue) { return Get (key, defValue); }
		public int GetInt (string key, int defValue) { return Get (key, defValue); }
		public long GetLong (string key, long defValue) { return Get (key, defValue); }
		public string GetString (string key, string defValue) { return Get (key, defValue); }

		sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
		{
			readonly SharedPreferences _owner;
			readonly Dictionary<string, object> _changes = new Dictionary<string, object> ();
			readonly object _remove = new object ();
			bool _clear;

			public Editor (SharedPreferences owner)
			{
				_owner = owner;
			}

			ISharedPreferencesEditor Put (string key, object value)
			{
				lock (_changes) _changes [key] = value ?? _remove;
				return this;
			}

			public ISharedPreferencesEditor PutBoolean (string key, bool value) { return Put (key, value); }
			public ISharedPreferencesEditor PutFloat (string key, float value) { return Put (key, value); }
			public ISharedPreferencesEditor PutInt (string key, int value) { return Put (key, value); }
			public ISharedPreferencesEditor PutLong (string key, long value) { return Put (key, value); }
			public ISharedPreferencesEditor PutString (string key, string value) { return Put (key, value); }

			public bool Commit ()
			{
				lock (_changes)
				lock (_owner._values) {
					// As on Android, Clear runs first, whatever order the calls came in.
					if (_clear)
						_owner._values.Clear ();
					foreach (var change in _changes) {
						if (change.Value == _remove)
							_owner._values.Remove (change.Key);
						else
							_owner._values [change.Key] = change.Value;
					}
					_changes.Clear ();
					_clear = false;
				}
				// Always true here; Android returns false when writing the file fails.
				return true;
			}

			public void Apply ()
			{
				// Runs the same synchronous commit; on Android, Apply updates memory at once but
				// writes the file in the background, and this store writes no file.
				Commit ();
			}
		}
	}
}
