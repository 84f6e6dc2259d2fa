// Stand-in for the Android platform (Xamarin.Android API): the framework resource ids the backend uses.
namespace Android
{
	public static class Resource
	{
		public static class String
		{
			public const int Cancel = 17039360;
			public const int No = 17039369;
			public const int Ok = 17039370;
			public const int Yes = 17039379;
		}

		public static class Id
		{
			public const int Button1 = 16908313;
			public const int Button2 = 16908314;
			public const int Button3 = 16908315;
			public const int Message = 16908299;
		}
	}
}
