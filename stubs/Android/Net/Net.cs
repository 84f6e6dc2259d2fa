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

		public string SchemeSpecificPart { get { return Scheme == null ? _text : _text.Substring (Scheme.Length + 1); } }

		public string Host {
			get {
				var ssp = SchemeSpecificPart;
				if (!ssp.StartsWith ("//"))
					return null;
				var authority = ssp.Substring (2);
				int end = authority.IndexOfAny (new [] { '/', '?', '#' });
				if (end >= 0)
					authority = authority.Substring (0, end);
				int at = authority.LastIndexOf ('@');
				if (at >= 0)
					authority = authority.Substring (at + 1);
				int port = authority.LastIndexOf (':');
				return port >= 0 ? authority.Substring (0, port) : authority;
			}
		}

		public string Query {
			get {
				int q = _text.IndexOf ('?');
				if (q < 0)
					return null;
				int hash = _text.IndexOf ('#', q);
				return hash < 0 ? _text.Substring (q + 1) : _text.Substring (q + 1, hash - q - 1);
			}
		}

		public string GetQueryParameter (string key)
		{
			var query = Query;
			if (query == null)
				return null;
			foreach (var pair in query.Split ('&')) {
				int eq = pair.IndexOf ('=');
				var name = eq < 0 ? pair : pair.Substring (0, eq);
				if (name == key)
					return eq < 0 ? "" : System.Uri.UnescapeDataString (pair.Substring (eq + 1));
			}
			return null;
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
		Mobile = 0, Wifi = 1, Wimax = 6, Ethernet = 9, Bluetooth = 7
	}

	public class NetworkInfo : Java.Lang.Object
	{
		internal NetworkInfo (ConnectivityType type, bool connected)
		{
			Type = type;
			IsConnected = connected;
		}

		public ConnectivityType Type { get; private set; }
		public string TypeName { get { return Type == ConnectivityType.Wifi ? "WIFI" : Type.ToString ().ToUpperInvariant (); } }
		public bool IsConnected { get; private set; }
		public bool IsConnectedOrConnecting { get { return IsConnected; } }
		public bool IsAvailable { get { return true; } }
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

		public NetworkInfo GetNetworkInfo (ConnectivityType networkType)
		{
			var type = Android.Host.HostState.NetworkType;
			return new NetworkInfo (networkType, type.HasValue && type.Value == networkType);
		}
	}
}
