using System.Collections.Generic;
using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// Named input actions; each reads the engine's button of the same name.
	/// </summary>
	public static class PlayerInput
	{
		static Dictionary<string, PlayerInputAction> actions = new Dictionary<string, PlayerInputAction>();

		public static PlayerInputAction GetAction(string name)
		{
			PlayerInputAction action;
			if (!actions.TryGetValue(name, out action))
			{
				action = new PlayerInputAction(name);
				actions.Add(name, action);
			}
			return action;
		}
	}

	public class PlayerInputAction
	{
		public readonly string Name;

		public PlayerInputAction(string name)
		{
			Name = name;
		}

		/// <summary>
		/// Held now.
		/// </summary>
		public bool IsPressed
		{
			get { return Input.GetButton(Name); }
		}

		/// <summary>
		/// Went down this frame.
		/// </summary>
		public bool WasPressed
		{
			get { return Input.GetButtonDown(Name); }
		}
	}
}
