using System;
using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// A part of the level that is switched active or inactive, and shown or hidden.
	/// </summary>
	public class Section : MonoBehaviour
	{
		public event Action<Section> ActiveStateChanged;
		public event Action<Section> VisibleStateChanged;

		bool active;
		bool visible;

		public bool Active
		{
			get { return active; }
			set
			{
				if (active == value)
					return;
				active = value;
				if (ActiveStateChanged != null)
					ActiveStateChanged(this);
			}
		}

		public bool Visible
		{
			get { return visible; }
			set
			{
				if (visible == value)
					return;
				visible = value;
				if (VisibleStateChanged != null)
					VisibleStateChanged(this);
			}
		}
	}
}
