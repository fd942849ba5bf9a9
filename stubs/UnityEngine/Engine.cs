// Engine stand-in: the frame loop, script messages by reflection, coroutines, Invoke, cloning, destroying and
// scenes; Host is the small API through which tests and the example play the engine's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator> ();
		internal float resume_time = -1f;
		internal Coroutine wait_for;
		internal int yield_frame;
		internal bool done;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	/// What the engine does for the scripts; Host exposes the parts a test or the example drives.
	internal static class Engine
	{
		static readonly List<GameObject> scene = new List<GameObject> ();
		static readonly List<Coroutine> coroutines = new List<Coroutine> ();
		static readonly List<(MonoBehaviour owner, MethodInfo method, float time)> invokes = new List<(MonoBehaviour, MethodInfo, float)> ();
		static readonly List<Object> to_destroy = new List<Object> ();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo> ();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action> ();
		internal static readonly List<string> build_order = new List<string> ();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object> ();
		internal static string active_scene = "";
		internal static int frame;
		static string pending_scene;
		static int building, asset_mode;
		static List<GameObject> built = new List<GameObject> ();
		static float fixed_time;

		internal static IEnumerable<GameObject> SceneObjects () { return scene.ToArray (); }

		internal static void Register (GameObject go)
		{
			if (asset_mode > 0) {
				go.is_asset = true;
				return;
			}
			go.in_scene = true;
			scene.Add (go);
			if (building > 0) built.Add (go);
		}

		internal static void ComponentAdded (Component comp)
		{
			if (building > 0) {
				if (!built.Contains (comp.gameObject)) built.Add (comp.gameObject);
			} else {
				Refresh (comp.gameObject, false);
			}
		}

		/// Builds objects as a scene load would: Awake and OnEnable run once the whole build is done.
		internal static void Build (Action build)
		{
			building++;
			try {
				build ();
			} finally {
				building--;
			}
			if (building > 0) return;
			var list = built;
			built = new List<GameObject> ();
			foreach (var go in list) Refresh (go, false);
		}

		internal static GameObject Asset (string name, Action<GameObject> build)
		{
			asset_mode++;
			try {
				var go = new GameObject (name);
				if (build != null) build (go);
				return go;
			} finally {
				asset_mode--;
			}
		}

		/// Brings Awake, OnEnable and OnDisable of the object's components in line with its state.
		internal static void Refresh (GameObject go, bool recursive = true)
		{
			if (go.destroyed || building > 0) return;
			bool active = go.activeInHierarchy;
			foreach (var comp in go.components.ToArray ()) {
				if (comp.destroyed) continue;
				if (active && !comp.awoken) {
					comp.awoken = true;
					Send (comp, "Awake");
				}
				bool want = active && !(comp is Behaviour b && !b.enabled_);
				if (want && !comp.live && comp.gameObject.activeInHierarchy) {
					comp.live = true;
					Send (comp, "OnEnable");
				} else if (!want && comp.live) {
					comp.live = false;
					Send (comp, "OnDisable");
				}
				if (!active && comp is MonoBehaviour mb) StopCoroutines (mb);
			}
			if (recursive)
				foreach (var child in go.transform.children.ToArray ()) Refresh (child.gameObject);
		}

		internal static MethodInfo FindMethod (Type type, string name, int args)
		{
			if (methods.TryGetValue ((type, name, args), out var found)) return found;
			for (var t = type; t != null && t != typeof (MonoBehaviour); t = t.BaseType) {
				found = t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault (m => m.Name == name && m.GetParameters ().Length == args && !m.IsGenericMethod);
				if (found != null) break;
			}
			methods[(type, name, args)] = found;
			return found;
		}

		/// Calls a message if the script declares it; an exception is logged and the game goes on, as in the engine.
		internal static bool Send (Component comp, string message, params object[] args)
		{
			if (!(comp is MonoBehaviour mb)) return false;
			var method = FindMethod (comp.GetType (), message, args.Length);
			if (method == null && args.Length > 0) {
				method = FindMethod (comp.GetType (), message, 0);
				args = new object[0];
			}
			if (method == null) return false;
			try {
				var result = method.Invoke (comp, args);
				if (result is IEnumerator routine) StartCoroutine (mb, routine);
			} catch (TargetInvocationException e) {
				Host.Exception (e.InnerException);
			}
			return true;
		}

		static void ensure_started (Component comp)
		{
			if (comp.started) return;
			comp.started = true;
			Send (comp, "Start");
		}

		/// Sends a message to every enabled script on an active object, starting each one first if needed.
		internal static void Broadcast (string message, params object[] args)
		{
			foreach (var go in scene.ToArray ()) {
				foreach (var comp in go.components.ToArray ()) {
					if (!comp.live || comp.destroyed || !go.activeInHierarchy || !(comp is MonoBehaviour)) continue;
					ensure_started (comp);
					if (comp.live) Send (comp, message, args);
				}
			}
		}

		internal static void Frame ()
		{
			frame++;
			Input.begin_frame ();
			Time.unscaledDeltaTime = Host.FrameTime;
			Time.deltaTime = Host.FrameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (var go in scene.ToArray ())
				foreach (var comp in go.components.ToArray ())
					if (comp.live && !comp.destroyed && go.activeInHierarchy) ensure_started (comp);
			fixed_time += Time.deltaTime;
			var frame_delta = Time.deltaTime;
			while (Time.fixedDeltaTime > 0f && fixed_time >= Time.fixedDeltaTime) {
				fixed_time -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Broadcast ("FixedUpdate");
				Physics.step (Time.fixedDeltaTime);
			}
			Time.deltaTime = frame_delta;
			Broadcast ("Update");
			run_invokes ();
			run_coroutines ();
			GUILayout.begin_pass ();
			Broadcast ("OnGUI");
			end_of_frame ();
		}

		static void end_of_frame ()
		{
			while (to_destroy.Count > 0) {
				var list = to_destroy.ToArray ();
				to_destroy.Clear ();
				foreach (var obj in list) destroy_now (obj);
			}
			if (pending_scene != null) {
				var name = pending_scene;
				pending_scene = null;
				LoadScene (name);
			}
		}

		internal static void Destroy (Object obj)
		{
			if (obj is Transform) {
				Debug.LogError ("Destroying a Transform is not allowed");
				return;
			}
			if (obj != null && !to_destroy.Contains (obj)) to_destroy.Add (obj);
		}

		static void destroy_now (Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go) {
				foreach (var child in go.transform.children.ToArray ()) destroy_now (child.gameObject);
				foreach (var comp in go.components.ToArray ()) destroy_component (comp);
				go.transform.attach_to (null);
				go.destroyed = true;
				scene.Remove (go);
			} else if (obj is Component comp) {
				destroy_component (comp);
				comp.gameObject.components.Remove (comp);
			} else {
				obj.destroyed = true;
			}
		}

		static void destroy_component (Component comp)
		{
			if (comp.destroyed) return;
			if (comp.live) {
				comp.live = false;
				Send (comp, "OnDisable");
			}
			if (comp.awoken) Send (comp, "OnDestroy");
			if (comp is MonoBehaviour mb) StopCoroutines (mb);
			comp.destroyed = true;
		}

		// coroutines and Invoke

		internal static Coroutine StartCoroutine (MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogError ("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive");
				return null;
			}
			var co = new Coroutine { owner = owner };
			co.stack.Push (routine);
			step (co);
			if (!co.done) coroutines.Add (co);
			return co;
		}

		internal static void StopCoroutine (Coroutine co)
		{
			if (co != null) co.done = true;
		}

		internal static void StopCoroutines (MonoBehaviour owner)
		{
			foreach (var co in coroutines)
				if (co.owner == (object)owner) co.done = true;
		}

		/// Runs the coroutine to its next yield; a yielded IEnumerator runs nested until it ends.
		static void step (Coroutine co)
		{
			co.resume_time = -1f;
			co.wait_for = null;
			while (!co.done) {
				var top = co.stack.Peek ();
				bool moved;
				try {
					moved = top.MoveNext ();
				} catch (Exception e) {
					co.done = true;
					Host.Exception (e);
					return;
				}
				if (!moved) {
					co.stack.Pop ();
					if (co.stack.Count == 0) co.done = true;
					continue;
				}
				var y = top.Current;
				if (y is IEnumerator nested) {
					co.stack.Push (nested);
					continue;
				}
				if (y is WaitForSeconds w) co.resume_time = Time.time + w.seconds;
				else if (y is Coroutine other && !other.done) co.wait_for = other;
				co.yield_frame = frame;
				return;
			}
		}

		static void run_coroutines ()
		{
			foreach (var co in coroutines.ToArray ()) {
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) {
					co.done = true;
					continue;
				}
				if (co.yield_frame >= frame) continue;
				if (co.resume_time >= 0f && Time.time < co.resume_time) continue;
				if (co.wait_for != null && !co.wait_for.done) continue;
				step (co);
			}
			coroutines.RemoveAll (c => c.done);
		}

		internal static void Invoke (MonoBehaviour owner, string name, float time)
		{
			var method = FindMethod (owner.GetType (), name, 0);
			if (method == null) {
				Debug.LogError ("Trying to Invoke method: " + owner.GetType ().Name + "." + name + " couldn't be called.");
				return;
			}
			invokes.Add ((owner, method, Time.time + time));
		}

		static void run_invokes ()
		{
			foreach (var inv in invokes.ToArray ()) {
				if (inv.time > Time.time) continue;
				invokes.Remove (inv);
				if (inv.owner.destroyed) continue;
				try {
					inv.method.Invoke (inv.owner, null);
				} catch (TargetInvocationException e) {
					Host.Exception (e.InnerException);
				}
			}
		}

		// scenes

		internal static void RequestScene (string name) { pending_scene = name; }

		/// Destroys what is not kept, builds the named scene, then tells every script the level was loaded.
		internal static void LoadScene (string name)
		{
			if (!scenes.ContainsKey (name)) {
				Debug.LogError ("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			foreach (var go in scene.ToArray ())
				if (go.transform.parent == null && !go.keep_on_load) destroy_now (go);
			active_scene = name;
			Build (scenes[name]);
			foreach (var go in scene.ToArray ())
				foreach (var comp in go.components.ToArray ())
					if (comp.live && !comp.destroyed) Send (comp, "OnLevelWasLoaded", build_order.IndexOf (name));
		}

		internal static void Reset ()
		{
			foreach (var go in scene.ToArray ())
				if (go.transform.parent == null) destroy_now (go);
			scene.Clear ();
			coroutines.Clear ();
			invokes.Clear ();
			to_destroy.Clear ();
			scenes.Clear ();
			build_order.Clear ();
			foreach (var asset in resources.Values) asset.destroyed = true;
			resources.Clear ();
			active_scene = "";
			pending_scene = null;
			fixed_time = 0f;
			Time.time = 0f;
			Time.timeScale = 1f;
			Time.fixedDeltaTime = 0.02f;
		}

		// cloning

		/// Copies the object with its children and components; references inside the copy point at the copy.
		internal static Object Clone (Object original, Vector3? position, Quaternion? rotation)
		{
			var source = original is Component c ? c.gameObject : (GameObject)original;
			var map = new Dictionary<Object, Object> ();
			GameObject root = null;
			Build (() => {
				root = copy_tree (source, map);
				root.object_name = source.object_name + "(Clone)";
				if (position.HasValue) {
					root.transform.position = position.Value;
					root.transform.rotation = rotation.Value;
				} else {
					root.transform.localPosition = source.transform.position;
					root.transform.localRotation = source.transform.rotation;
				}
				foreach (var pair in map.ToArray ())
					if (pair.Key is Component from && !(from is Transform)) copy_fields (from, pair.Value, map);
			});
			return map[original];
		}

		static GameObject copy_tree (GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject (source.object_name) { tag = source.tag, layer = source.layer };
			go.active_self = source.active_self;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (var comp in source.components) {
				if (comp is Transform || comp.destroyed) continue;
				var copy = (Component)Activator.CreateInstance (comp.GetType (), true);
				copy.attach (go);
				go.components.Add (copy);
				map[comp] = copy;
				if (comp is Behaviour b) ((Behaviour)copy).enabled_ = b.enabled_;
			}
			foreach (var child in source.transform.children)
				copy_tree (child.gameObject, map).transform.attach_to (go.transform);
			return go;
		}

		static bool engine_type (Type t) { return t.Assembly == typeof (Engine).Assembly; }

		/// The fields the engine would save: public or [SerializeField], of a savable type; every field of engine components.
		static void copy_fields (object from, object to, Dictionary<Object, Object> map)
		{
			for (var t = from.GetType (); t != null && t != typeof (MonoBehaviour) && t != typeof (Behaviour)
				&& t != typeof (Component) && t != typeof (Object) && t != typeof (object); t = t.BaseType) {
				foreach (var f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsNotSerialized || typeof (Delegate).IsAssignableFrom (f.FieldType)) continue;
					if (!engine_type (t) && !(f.IsPublic || f.IsDefined (typeof (SerializeField))) || !savable (f.FieldType)) continue;
					f.SetValue (to, copy_value (f.GetValue (from), map));
				}
			}
		}

		static bool savable (Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t.IsValueType || t == typeof (string) || typeof (Object).IsAssignableFrom (t)) return true;
			if (t.IsArray) return savable (t.GetElementType ());
			if (t.IsGenericType && t.GetGenericTypeDefinition () == typeof (List<>)) return savable (t.GetGenericArguments ()[0]);
			return t.IsClass && !t.IsAbstract && t.IsDefined (typeof (SerializableAttribute), false);
		}

		static object copy_value (object value, Dictionary<Object, Object> map)
		{
			if (value == null || value is string || value.GetType ().IsValueType) return value;
			if (value is Object o) return map.TryGetValue (o, out var copy) ? copy : o;
			if (value is Array array) {
				var result = Array.CreateInstance (array.GetType ().GetElementType (), array.Length);
				for (int i = 0; i < array.Length; i++) result.SetValue (copy_value (array.GetValue (i), map), i);
				return result;
			}
			if (value is IList list) {
				var result = (IList)Activator.CreateInstance (value.GetType ());
				foreach (var item in list) result.Add (copy_value (item, map));
				return result;
			}
			var clone = Activator.CreateInstance (value.GetType (), true);
			copy_fields (value, clone, map);
			return clone;
		}
	}

	/// The part of the engine that a test or the example drives: build scenes and assets, step frames, feed input.
	public static class Host
	{
		/// Real seconds per frame; Time.timeScale scales the game time of each frame.
		public static float FrameTime = 1f / 60f;
		public static RuntimePlatform Platform = RuntimePlatform.Android;
		public static bool IsMobilePlatform = true;
		/// Every error the scripts logged or threw since the last Reset.
		public static readonly List<string> Errors = new List<string> ();
		public static event Action<string> Logged;

		/// Destroys every object and asset and forgets scenes, resources, input and time; PlayerPrefs stay in their file.
		public static void Reset ()
		{
			Engine.Reset ();
			Input.reset ();
			GUILayout.clicks.Clear ();
			FrameTime = 1f / 60f;
			Platform = RuntimePlatform.Android;
			IsMobilePlatform = true;
			UnityEngine.Networking.NetworkTransport.Shutdown ();
			UnityEngine.Networking.NetworkManager.server_active = false;
			UnityEngine.Networking.NetworkClient.active = false;
			UnityEngine.Networking.Match.NetworkMatch.matches.Clear ();
			Errors.Clear ();
		}

		/// Makes objects as a loaded scene has them: fields can be set before Awake runs.
		public static void Scene (Action build) { Engine.Build (build); }

		/// Makes an asset that is not in the scene (a prefab) and registers it as a resource under its name.
		public static GameObject Prefab (string name, Action<GameObject> build)
		{
			var go = Engine.Asset (name, build);
			Engine.resources[name] = go;
			return go;
		}

		/// The file PlayerPrefs live in; setting it reads the values anew, as a new run of the game would.
		public static string PlayerPrefsFile {
			get { return PlayerPrefs.file; }
			set {
				PlayerPrefs.file = value;
				PlayerPrefs.values = null;
			}
		}

		public static void Resource (string name, Object asset) { Engine.resources[name] = asset; }

		/// Registers a scene builder; scenes are in the build order in which they are added.
		public static void AddScene (string name, Action build)
		{
			Engine.scenes[name] = build;
			if (!Engine.build_order.Contains (name)) Engine.build_order.Add (name);
		}

		public static void LoadScene (string name) { Engine.LoadScene (name); }

		public static void Frames (int count = 1)
		{
			for (int i = 0; i < count; i++) Engine.Frame ();
		}

		/// Runs frames for that many real seconds.
		public static void Run (float seconds) { Frames (Mathf.Max (1, (int)Math.Ceiling (seconds / FrameTime - 0.001f))); }

		public static void SetAxis (string axis, float value) { Input.axes[axis] = value; }
		public static void SetKey (KeyCode key, bool held) { Input.set (key.ToString (), held); }
		public static void SetButton (string button, bool held) { Input.set ("button:" + button, held); }

		/// The application goes to the background or comes back.
		public static void Pause (bool paused) { Engine.Broadcast ("OnApplicationPause", paused); }

		/// The next OnGUI pass reports a click on the button with this text.
		public static void ClickGui (string text) { GUILayout.clicks.Add (text); }

		/// Texts of the buttons and labels drawn in the last OnGUI pass.
		public static IEnumerable<string> GuiTexts { get { return GUILayout.drawn.ToArray (); } }

		internal static void Log (string line, bool error)
		{
			if (error) Errors.Add (line);
			Console.WriteLine (line);
			if (Logged != null) Logged (line);
		}

		internal static void Exception (Exception e) { Log (e.ToString (), true); }
	}
}
