// Stand-in for the game's room server: runs RoomServer on Config.ServerPort until the process is stopped.
using System.Threading;

namespace Oblerio
{
	static class Program
	{
		static void Main ()
		{
			var server = new RoomServer ();
			server.Start ();
			while (true)
			{
				server.Update ();
				Thread.Sleep (10);
			}
		}
	}
}
