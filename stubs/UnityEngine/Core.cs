// Stand-in for the Unity engine: objects, components, transforms and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum Space { World, Self }

	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute {
		/// <summary>
		/// The type is ignored and AddComponent reads no attributes here, whereas Unity adds the
		/// required component when the script is added.
		/// </summary>
		public RequireComponent (Type type) { }
	}

	public class Object {
		public virtual string name { get; set; }
		public static void Destroy (Object obj, float t = 0) { Engine.Destroy (obj, t); }
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) { return Engine.Instantiate (original, position, rotation); }
		internal Object Copy () { return (Object)MemberwiseClone (); }
	}

	public sealed class GameObject : Object {
		public string tag = "Untagged";
		public readonly Transform transform = new Transform ();
		internal readonly List<Component> components = new List<Component> ();
		internal bool prefab, destroyed;

		public GameObject (string name) {
			this.name = name;
			transform.gameObject = this;
			components.Add (transform);
			Engine.objects.Add (this);
		}

		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		// In the scene (not a prefab, not destroyed) and active.
		internal bool live { get { return !destroyed && !transform.root.gameObject.prefab && activeInHierarchy; } }
		/// <summary>
		/// Only the flag changes: no OnEnable or OnDisable is sent here, unlike Unity, which sends
		/// them to the object's scripts.
		/// </summary>
		public void SetActive (bool value) { activeSelf = value; }

		public T GetComponent<T> () where T : Component { return components.OfType<T> ().FirstOrDefault (); }
		public T AddComponent<T> () where T : Component, new () {
			T c = new T ();
			c.gameObject = this;
			components.Add (c);
			if (c is MonoBehaviour && live) Engine.Call (c, "OnEnable");
			return c;
		}
		// The object's own components first, then its descendants'.
		public T[] GetComponentsInChildren<T> () where T : Component {
			var found = new List<T> (components.OfType<T> ());
			foreach (Transform child in transform.children) found.AddRange (child.gameObject.GetComponentsInChildren<T> ());
			return found.ToArray ();
		}
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter> (); } }

		/// <summary>
		/// The options are dropped, so RequireReceiver reports nothing when no method answers,
		/// unlike Unity, which logs an error.
		/// </summary>
		public void SendMessage (string methodName, object value, SendMessageOptions options) { Engine.Message (this, methodName, value); }

		/// <summary>
		/// This compares the whole name only, while Unity also accepts a slash-separated path.
		/// </summary>
		public static GameObject Find (string name) { return Engine.Live ().FirstOrDefault (g => g.name == name); }
		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindWithTag (string tag) { return Engine.Live ().FirstOrDefault (g => g.tag == tag); }
		public static GameObject[] FindGameObjectsWithTag (string tag) { return Engine.Live ().Where (g => g.tag == tag).ToArray (); }
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public AudioSource audio { get { return GetComponent<AudioSource> (); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody> (); } }

		public T GetComponent<T> () where T : Component { return gameObject.GetComponent<T> (); }
		public T[] GetComponentsInChildren<T> () where T : Component { return gameObject.GetComponentsInChildren<T> (); }
		// A copy made by Instantiate gets its own lists here.
		internal virtual void Cloned () { }
	}

	public class Transform : Component {
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3 (1, 1, 1);
		Transform parentTr;
		internal readonly List<Transform> children = new List<Transform> ();

		// Keeps the world position and rotation, as the engine does.
		public Transform parent {
			get { return parentTr; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				if (parentTr != null) parentTr.children.Remove (this);
				parentTr = value;
				if (value != null) value.children.Add (this);
				position = p;
				rotation = r;
			}
		}
		internal Transform root { get { return parentTr == null ? this : parentTr.root; } }

		public Vector3 position {
			get { return parentTr == null ? localPosition : parentTr.position + parentTr.rotation * localPosition; }
			set { localPosition = parentTr == null ? value : Quaternion.Inverse (parentTr.rotation) * (value - parentTr.position); }
		}
		public Quaternion rotation {
			get { return parentTr == null ? localRotation : parentTr.rotation * localRotation; }
			set { localRotation = parentTr == null ? value : Quaternion.Inverse (parentTr.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		// Along its own axes.
		public void Translate (Vector3 translation) { position += rotation * translation; }
		public void Rotate (Vector3 eulers, Space relativeTo) {
			rotation = relativeTo == Space.World ? Quaternion.Euler (eulers) * rotation : rotation * Quaternion.Euler (eulers);
		}
		public void LookAt (Transform target) {
			Vector3 d = target.position - position;
			if (d.magnitude > 1e-5f) rotation = Quaternion.Look (d);
		}
		public Transform FindChild (string name) { return children.FirstOrDefault (c => c.name == name); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;
		public Coroutine StartCoroutine (IEnumerator routine) { return Engine.StartCoroutine (this, routine); }
		public void StopAllCoroutines () { Engine.StopCoroutines (this); }
	}

	public sealed class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal int frame;
		internal float wakeAt;
		internal bool done;
	}

	public sealed class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}
}
