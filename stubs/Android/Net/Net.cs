// Stand-in for the Android platform (Xamarin.Android API): Uri and the connectivity service,
// whose network state the host driver sets (no network unless it does).
namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		readonly string _text;

		Uri (string text)
		{
			_text = text;
		}

		public static Uri Parse (string uriString)
		{
			if (uriString == null)
				throw new System.ArgumentNullException (nameof (uriString));
			return new Uri (uriString);
		}

		public string Scheme {
			get {
				int colon = _text.IndexOf (':');
				int slash = _text.IndexOf ('/');
				return colon > 0 && (slash < 0 || colon < slash) ? _text.Substring (0, colon) : null;
			}
		}

		public override string ToString ()
		{
			return _text;
		}

		public override bool Equals (object obj)
		{
			var u = obj as Uri;
			return u != null && u._text == _text;
		}

		public override int GetHashCode () { return _text.GetHashCode (); }
	}

	public enum ConnectivityType
	{
		Wifi = 1
	}

	public class NetworkInfo : Java.Lang.Object
	{
		internal NetworkInfo (ConnectivityType type, bool connected)
		{
			Type = type;
			IsConnected = connected;
		}

		public ConnectivityType Type { get; private set; }
		public bool IsConnected { get; private set; }
	}

	public class ConnectivityManager : Java.Lang.Object
	{
		internal ConnectivityManager ()
		{
		}

		/// <summary>The host's network, or null when it has none.</summary>
		public NetworkInfo ActiveNetworkInfo {
			get {
				var type = Android.Host.HostState.NetworkType;
				return type.HasValue ? new NetworkInfo (type.Value, true) : null;
			}
		}
	}
}
