/*
 * Plain record of a player's ID, name and networked body.
 */
namespace Oblerio {
	public class PlayerInfo {
		public int ID;
		public string Name;
		public NetworkObject PlayerBody;

		public virtual void DelagateOwnedObjects (PlayerInfo pi) {
		}
	}
}
