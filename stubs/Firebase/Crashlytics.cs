// A stand-in for the Crashlytics crash reporter (Crashlytics.Crashlytics, a Fabric kit): it reports
// nothing and only keeps whether managed exceptions are to be handled.
namespace Crashlytics
{
	public class Crashlytics : Fabric.Kit
	{
		public static bool HandlesManagedExceptions { get; private set; }

		public static void HandleManagedExceptions (bool handle)
		{
			HandlesManagedExceptions = handle;
		}
	}
}
