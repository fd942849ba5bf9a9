namespace Oblerio
{
	/// <summary>
	/// Address of the game server; it points at this machine.
	/// </summary>
	public static class Config
	{
		public static string ServerIP = "127.0.0.1";
		public static int ServerPort = 11010;
	}
}
