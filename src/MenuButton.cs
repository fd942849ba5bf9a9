using System;
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio
{
	/// <summary>
	/// Base of the menu buttons: the gaze pointer's trigger clicks it, and it shows, hides and labels its named
	/// children.
	/// </summary>
	public class MenuButton : MonoBehaviour, ICardboardGazeResponder
	{
		public event Action<MenuButton> OnButtonClick;

		/// <summary>
		/// The point and direction the view lines up with for this button.
		/// </summary>
		public virtual Vector3 AlignPosition
		{
			get { return transform.position; }
		}

		public virtual Vector3 AlignDirection
		{
			get { return transform.forward; }
		}

		protected virtual void Start()
		{
			OnStart();
		}

		protected virtual void OnStart()
		{
		}

		protected virtual void OnClick()
		{
		}

		public void OnGazeEnter()
		{
		}

		public void OnGazeExit()
		{
		}

		public void OnGazeTrigger()
		{
			// Listeners hear only clicks on an enabled button.
			if (enabled && OnButtonClick != null)
				OnButtonClick(this);
			OnClick();
		}

		/// <summary>
		/// A button without the named child has nothing to show there.
		/// </summary>
		protected void EnableElement(string child_name, bool on)
		{
			var child = transform.FindChild(child_name);
			if (child != null)
				child.GetComponent<Graphic>().enabled = on;
		}

		protected void SetText(string child_name, string text)
		{
			var child = transform.FindChild(child_name);
			if (child != null)
				child.GetComponent<Text>().text = text;
		}
	}
}
