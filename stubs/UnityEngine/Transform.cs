// Engine stand-in: the transform hierarchy with local and world position, rotation and scale.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		Transform parent_;
		internal readonly List<Transform> children = new List<Transform> ();

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get { return parent_; }
			set { SetParent (value, true); }
		}

		public Transform root { get { return parent_ == null ? this : parent_.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild (int index) { return children[index]; }

		/// <summary>
		/// Matches only direct children by exact name. Unity's Find, which this name maps to, also
		/// takes a slash-separated path to deeper descendants.
		/// </summary>
		public Transform FindChild (string name)
		{
			foreach (var child in children)
				if (child.name == name) return child;
			return null;
		}

		public void SetParent (Transform parent) { SetParent (parent, true); }

		public void SetParent (Transform parent, bool worldPositionStays)
		{
			var pos = position;
			var rot = rotation;
			var scale = lossyScale;
			attach_to (parent);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				var ps = parent_ == null ? Vector3.one : parent_.lossyScale;
				localScale = new Vector3 (scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
			}
			Engine.Refresh (gameObject);
		}

		internal void attach_to (Transform parent)
		{
			if (parent_ != null) parent_.children.Remove (this);
			parent_ = parent;
			if (parent_ != null) parent_.children.Add (this);
		}

		public Vector3 lossyScale {
			get { return parent_ == null ? localScale : Vector3.Scale (parent_.lossyScale, localScale); }
		}

		public Vector3 position {
			get { return parent_ == null ? localPosition : parent_.TransformPoint (localPosition); }
			set { localPosition = parent_ == null ? value : parent_.InverseTransformPoint (value); }
		}

		public Quaternion rotation {
			get { return parent_ == null ? localRotation : parent_.rotation * localRotation; }
			set { localRotation = parent_ == null ? value : Quaternion.Inverse (parent_.rotation) * value; }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint (Vector3 point)
		{
			return position + rotation * Vector3.Scale (lossyScale, point);
		}

		public Vector3 InverseTransformPoint (Vector3 point)
		{
			var local = Quaternion.Inverse (rotation) * (point - position);
			var s = lossyScale;
			return new Vector3 (local.x / s.x, local.y / s.y, local.z / s.z);
		}

		public Vector3 TransformVector (Vector3 vector) { return rotation * Vector3.Scale (lossyScale, vector); }
		public Vector3 InverseTransformDirection (Vector3 direction) { return Quaternion.Inverse (rotation) * direction; }

		/// Turns about the local axes by the given degrees.
		public void Rotate (Vector3 eulers) { localRotation = localRotation * Quaternion.Euler (eulers); }

		public void LookAt (Vector3 worldPosition, Vector3 worldUp)
		{
			var dir = worldPosition - position;
			if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation (dir, worldUp);
		}
	}
}
