// A stand-in for the Fabric SDK (Fabric.Fabric, Fabric.Kit): it starts nothing and only keeps the
// context and the kits it was given.
using Android.Content;

namespace Fabric
{
	public abstract class Kit
	{
	}

	public static class Fabric
	{
		public static Context Context { get; private set; }
		public static Kit[] Kits { get; private set; }

		public static void With (Context context, Kit[] kits)
		{
			Context = context;
			Kits = kits;
		}
	}
}
