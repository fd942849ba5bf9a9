namespace Oblerio
{
	/// <summary>
	/// Kind of room to join; sent as one byte.
	/// </summary>
	public enum RoomType
	{
		DeathMatch,
	}
}
