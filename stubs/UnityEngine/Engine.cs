// Stand-in for the Unity engine: the frame loop, the scene, and the engine's static services
// (Time, Input, PlayerPrefs, Application, Debug). Engine is the host's part: it steps frames,
// marks prefabs and ends the scene; Input.SetAxis and SetButton are what the user holds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject> ();
		static readonly List<Coroutine> coroutines = new List<Coroutine> ();
		static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>> ();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo> ();
		internal static int frame;
		internal static string levelToLoad;

		// A prefab stays outside the scene: no messages, no Find, no physics. Mark it before adding
		// its behaviours.
		public static void MakePrefab (GameObject go) { go.prefab = true; }

		internal static IEnumerable<GameObject> Live () { return objects.Where (g => g.live); }
		internal static List<T> LiveComponents<T> () { return Live ().SelectMany (g => g.components.OfType<T> ()).ToList (); }
		static List<MonoBehaviour> Behaviours () { return LiveComponents<MonoBehaviour> ().Where (b => b.enabled).ToList (); }

		// One frame: physics, Start, Update, agents, coroutines, LateUpdate, then what ends with the
		// frame (destroys, a level load).
		public static void Step () {
			frame++;
			Physics.Step ();
			foreach (var b in Behaviours ()) {
				if (!b.started) {
					b.started = true;
					Call (b, "Start");
				}
			}
			foreach (var b in Behaviours ()) if (b.started && b.gameObject.live) Call (b, "Update");
			foreach (var agent in LiveComponents<NavMeshAgent> ()) agent.Move ();
			foreach (var c in coroutines.ToArray ()) {
				if (!c.done && c.frame < frame && Time.time + 1e-4f >= c.wakeAt) Resume (c);
			}
			foreach (var b in Behaviours ()) if (b.started && b.gameObject.live) Call (b, "LateUpdate");

			foreach (var d in doomed.Where (d => d.Value <= Time.time + 1e-4f).ToList ()) {
				doomed.Remove (d);
				Kill (d.Key);
			}
			Input.EndFrame ();
			if (levelToLoad != null) {
				Application.loadedLevelName = levelToLoad;
				End ();
			}
		}

		public static void Run (float seconds) {
			for (int i = 0; i < Math.Round (seconds / Time.deltaTime); i++) Step ();
		}

		// Ends the whole scene: every behaviour gets OnDisable, and nothing of it is left.
		public static void End () {
			foreach (var g in objects.ToArray ()) Kill (g);
			objects.Clear ();
			coroutines.Clear ();
			doomed.Clear ();
			Physics.Clear ();
			Input.Clear ();
			levelToLoad = null;
		}

		internal static void Call (object target, string name, object arg = null) {
			var key = (target.GetType (), name);
			MethodInfo m;
			if (!methods.TryGetValue (key, out m)) {
				methods[key] = m = target.GetType ().GetMethod (name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			}
			if (m != null) m.Invoke (target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters ().Length == 1 ? new[] { arg } : null, null);
		}

		internal static void Message (GameObject go, string name, object arg) {
			foreach (var b in go.components.OfType<MonoBehaviour> ().ToList ()) Call (b, name, arg);
		}

		internal static Coroutine StartCoroutine (MonoBehaviour owner, IEnumerator routine) {
			var c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add (c);
			Resume (c);
			return c;
		}

		static void Resume (Coroutine c) {
			if (!c.routine.MoveNext ()) {
				c.done = true;
				coroutines.Remove (c);
				return;
			}
			var wait = c.routine.Current as WaitForSeconds;
			c.frame = frame;
			c.wakeAt = wait == null ? 0 : Time.time + wait.seconds;
		}

		internal static void StopCoroutines (MonoBehaviour owner) {
			foreach (var c in coroutines.Where (c => c.owner == owner)) c.done = true;
			coroutines.RemoveAll (c => c.owner == owner);
		}

		internal static void Destroy (Object obj, float t) { doomed.Add (new KeyValuePair<Object, float> (obj, Time.time + t)); }

		// The scripts destroy whole objects only.
		static void Kill (Object obj) {
			var go = (GameObject)obj;
			if (go.destroyed) return;
			foreach (var t in go.transform.GetComponentsInChildren<Transform> ()) {
				foreach (var b in t.gameObject.components.OfType<MonoBehaviour> ()) Disable (b);
				t.gameObject.destroyed = true;
				objects.Remove (t.gameObject);
			}
			if (go.transform.parent != null) go.transform.parent.children.Remove (go.transform);
		}

		static void Disable (MonoBehaviour b) {
			if (b.gameObject.live && b.enabled) Call (b, "OnDisable");
			StopCoroutines (b);
		}

		// Copies the object with its children and components; references that pointed into the
		// original point into the copy.
		internal static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			var src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object> ();
			GameObject copy = Clone (src, null, map);
			copy.name = src.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (var c in map.Values.OfType<Component> ()) {
				for (Type t = c.GetType (); t != typeof (Component); t = t.BaseType) {
					foreach (var f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						Object mapped;
						if (f.GetValue (c) is Object o && map.TryGetValue (o, out mapped)) f.SetValue (c, mapped);
					}
				}
			}
			foreach (var b in copy.transform.GetComponentsInChildren<MonoBehaviour> ()) {
				if (b.gameObject.live && b.enabled) Call (b, "OnEnable");
			}
			return map[original];
		}

		static GameObject Clone (GameObject src, Transform parent, Dictionary<Object, Object> map) {
			var go = new GameObject (src.name) { tag = src.tag };
			go.SetActive (src.activeSelf);
			Transform t = go.transform, s = src.transform;
			t.parent = parent;
			t.localPosition = s.localPosition;
			t.localRotation = s.localRotation;
			t.localScale = s.localScale;
			map[src] = go;
			map[s] = t;
			foreach (var c in src.components.Where (c => c != s)) {
				var n = (Component)c.Copy ();
				n.gameObject = go;
				n.Cloned ();
				go.components.Add (n);
				map[c] = n;
			}
			foreach (var child in s.children) Clone (child.gameObject, t, map);
			return go;
		}
	}

	public static class Time {
		/// <summary>
		/// Every frame takes a fixed 0.02 s here, unlike Unity, where deltaTime is the measured
		/// length of the last frame, so Time.time is simply the frame count times 0.02 and 50 steps
		/// make one second.
		/// </summary>
		public static float deltaTime { get { return 0.02f; } }
		public static float time { get { return Engine.frame * deltaTime; } }
	}

	public static class Input {
		static readonly Dictionary<string, float> axes = new Dictionary<string, float> ();
		static HashSet<string> held = new HashSet<string> (), before = new HashSet<string> ();

		/// <summary>
		/// The value set is given at once, with no smoothing toward it by sensitivity and gravity
		/// as Unity's GetAxis applies to button-driven axes.
		/// </summary>
		public static float GetAxis (string name) { float v; return axes.TryGetValue (name, out v) ? v : 0; }
		public static bool GetButton (string name) { return held.Contains (name); }
		public static bool GetButtonDown (string name) { return held.Contains (name) && !before.Contains (name); }
		public static bool GetButtonUp (string name) { return !held.Contains (name) && before.Contains (name); }

		public static void SetAxis (string name, float value) { axes[name] = value; }
		public static void SetButton (string name, bool down) {
			if (down) held.Add (name);
			else held.Remove (name);
		}
		internal static void EndFrame () { before = new HashSet<string> (held); }
		internal static void Clear () {
			axes.Clear ();
			held.Clear ();
			before.Clear ();
		}
	}

	// Kept for the life of the process.
	public static class PlayerPrefs {
		static readonly Dictionary<string, int> ints = new Dictionary<string, int> ();
		public static int GetInt (string key) { int v; ints.TryGetValue (key, out v); return v; }
		public static void SetInt (string key, int value) { ints[key] = value; }
		public static void DeleteAll () { ints.Clear (); }
	}

	public static class Application {
		// No scene file is loaded: the name asked for is kept, and the scene ends with the frame.
		public static string loadedLevelName { get; internal set; }
		public static void LoadLevel (string name) { Engine.levelToLoad = name; }
	}

	// The log goes to standard error, as a player writes its log.
	public static class Debug {
		public static void Log (object message) { Console.Error.WriteLine (message); }
		/// <summary>
		/// Draws nothing, where Unity draws the ray in the editor's Scene view.
		/// </summary>
		public static void DrawRay (Vector3 start, Vector3 dir, Color color) { }
	}
}
