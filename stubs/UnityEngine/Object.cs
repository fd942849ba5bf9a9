// Engine stand-in: objects, game objects, components and behaviours, written from the callers in src/.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Gives game objects, components and behaviours an identity, a name shared between a component
	/// and its object, and equality in which destroyed objects count as null. Each game object
	/// holds its own component list, and lookups walk the transform tree, while the scene list,
	/// cloning and message calls go through Engine.
	/// </summary>
	public class Object
	{
		static int next_id;
		readonly int instance_id = ++next_id;
		internal string object_name = "";
		internal bool destroyed;

		public string name {
			get { return this is Component c ? c.gameObject.object_name : object_name; }
			set { if (this is Component c) c.gameObject.object_name = value; else object_name = value; }
		}

		public int GetInstanceID () { return instance_id; }

		public override string ToString () { return name + " (" + GetType ().Name + ")"; }

		static bool is_null (Object o) { return ReferenceEquals (o, null) || o.destroyed; }

		public static bool operator == (Object a, Object b)
		{
			if (is_null (a) || is_null (b)) return is_null (a) && is_null (b);
			return ReferenceEquals (a, b);
		}

		public static bool operator != (Object a, Object b) { return !(a == b); }

		public static implicit operator bool (Object o) { return !is_null (o); }

		public static T Instantiate<T> (T original) where T : Object
		{
			return (T)Engine.Clone (original, null, null);
		}

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
		{
			return Engine.Clone (original, position, rotation);
		}

		/// Takes effect at the end of the frame.
		public static void Destroy (Object obj) { Engine.Destroy (obj); }

		public static void DontDestroyOnLoad (Object obj)
		{
			var go = obj is Component c ? c.gameObject : obj as GameObject;
			// The root of the hierarchy is kept even when this is called on a child; Unity keeps
			// only root objects and warns for the others.
			if (go != null) go.transform.root.gameObject.keep_on_load = true;
		}

		/// Searches components on active objects of the scene only.
		public static T FindObjectOfType<T> () where T : Object
		{
			return FindObjectsOfType<T> ().FirstOrDefault ();
		}

		public static T[] FindObjectsOfType<T> () where T : Object
		{
			var found = new List<T> ();
			foreach (var go in Engine.SceneObjects ()) {
				if (!go.activeInHierarchy) continue;
				if (go is T t) found.Add (t);
				foreach (var comp in go.components)
					if (comp is T ct && !comp.destroyed) found.Add (ct);
			}
			return found.ToArray ();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component> ();
		internal bool is_asset, keep_on_load, active_self = true, in_scene;
		readonly Transform transform_;

		public string tag = "Untagged";
		public int layer;

		public GameObject () : this ("New Game Object") { }

		public GameObject (string name)
		{
			object_name = name;
			transform_ = new Transform ();
			transform_.attach (this);
			components.Add (transform_);
			Engine.Register (this);
		}

		public Transform transform { get { return transform_; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active_self; } }

		public bool activeInHierarchy {
			get {
				if (!active_self || is_asset || !in_scene) return false;
				var p = transform_.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive (bool value)
		{
			if (active_self == value) return;
			active_self = value;
			Engine.Refresh (this);
		}

		public bool CompareTag (string t) { return tag == t; }

		public T AddComponent<T> () where T : Component { return (T)AddComponent (typeof (T)); }

		public Component AddComponent (Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes (typeof (RequireComponent), true))
				if (GetComponent (req.type) == null) AddComponent (req.type);
			var comp = (Component)Activator.CreateInstance (type, true);
			comp.attach (this);
			components.Add (comp);
			Engine.ComponentAdded (comp);
			return comp;
		}

		public Component GetComponent (Type type)
		{
			return components.FirstOrDefault (c => !c.destroyed && type.IsInstanceOfType (c));
		}

		public T GetComponent<T> ()
		{
			foreach (var c in components)
				if (!c.destroyed && c is T t) return t;
			return default (T);
		}

		public T[] GetComponents<T> ()
		{
			return components.Where (c => !c.destroyed).OfType<T> ().ToArray ();
		}

		public T GetComponentInChildren<T> () { return GetComponentsInChildren<T> ().FirstOrDefault (); }

		/// Self first, then children depth-first; inactive children are skipped unless asked for.
		public T[] GetComponentsInChildren<T> (bool includeInactive = false)
		{
			var found = new List<T> ();
			collect (this, found, includeInactive);
			return found.ToArray ();
		}

		static void collect<T> (GameObject go, List<T> found, bool inactive)
		{
			if (!inactive && !go.active_self) return;
			found.AddRange (go.GetComponents<T> ());
			foreach (var child in go.transform.children)
				collect (child.gameObject, found, inactive);
		}

		public T GetComponentInParent<T> ()
		{
			for (var t = transform_; t != null; t = t.parent) {
				var c = t.gameObject.GetComponent<T> ();
				if (c != null) return c;
			}
			return default (T);
		}

		public static GameObject[] FindGameObjectsWithTag (string tag)
		{
			// An undefined tag gives an empty array in this stub, unlike Unity, which throws a
			// UnityException.
			return Engine.SceneObjects ().Where (g => g.activeInHierarchy && g.tag == tag).ToArray ();
		}
	}

	public class Component : Object
	{
		GameObject game_object;
		internal bool awoken, started, live;

		internal virtual void attach (GameObject go) { game_object = go; }

		public GameObject gameObject { get { return game_object; } }
		public Transform transform { get { return game_object.transform; } }
		public string tag { get { return game_object.tag; } set { game_object.tag = value; } }

		public bool CompareTag (string t) { return game_object.tag == t; }
		public T GetComponent<T> () { return game_object.GetComponent<T> (); }
		public Component GetComponent (Type type) { return game_object.GetComponent (type); }
		public T[] GetComponents<T> () { return game_object.GetComponents<T> (); }
		public T GetComponentInChildren<T> () { return game_object.GetComponentInChildren<T> (); }
		public T[] GetComponentsInChildren<T> (bool includeInactive = false) { return game_object.GetComponentsInChildren<T> (includeInactive); }
		public T GetComponentInParent<T> () { return game_object.GetComponentInParent<T> (); }
	}

	public class Behaviour : Component
	{
		internal bool enabled_ = true;

		public bool enabled {
			get { return enabled_; }
			set {
				if (enabled_ == value) return;
				enabled_ = value;
				Engine.Refresh (gameObject, false);
			}
		}
	}

	/// Scripts derive from it; the engine calls their messages by name (see Engine).
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine (System.Collections.IEnumerator routine)
		{
			return Engine.StartCoroutine (this, routine);
		}

		public Coroutine StartCoroutine (string methodName)
		{
			var method = Engine.FindMethod (GetType (), methodName, 0);
			return StartCoroutine ((System.Collections.IEnumerator)method.Invoke (this, null));
		}

		public void StopCoroutine (Coroutine routine) { Engine.StopCoroutine (routine); }

		public void Invoke (string methodName, float time) { Engine.Invoke (this, methodName, time); }
	}
}
