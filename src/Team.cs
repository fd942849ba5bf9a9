using UnityEngine;

namespace Oblerio {
/// <summary>
/// Team description with a byte id, name and color.
/// </summary>
public class Team {
	/// Team ID
	public byte ID;

	/// Team name
	public string Name;

	/// Team color if any
	public Color Color;
}

} // namespace
