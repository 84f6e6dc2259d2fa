/*
 * Holds a shared static map from string id to device and exposes a copied list of its keys.
 */
using System.Collections.Generic;

namespace Gartario
{
	public class AndroidDevices
	{
		public static Dictionary<string,AndroidDevices> Devices = new Dictionary<string,AndroidDevices>();

		public static List<string> DeviceIds {
			get {
				// Builds a new list on every read, so changing it leaves Devices untouched.
				return new List<string>(Devices.Keys);
			}
		}
	}
}
