namespace Oblerio
{
	/// <summary>
	/// Which build this is.
	/// </summary>
	public static class PlatformInfo
	{
		public static BuildType BuildType = BuildType.None;

		public static bool IsGearVR
		{
			get { return BuildType == BuildType.GearVR; }
		}
	}
}
