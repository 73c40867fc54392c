// Stand-in for the Unity engine: sound, renderers, particles, navigation and animation. Nothing
// is heard or drawn; what plays and what shows is kept where a caller can see it.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class AudioClip : Object {
		public float length { get; private set; }
		// A silent placeholder.
		public static AudioClip Create (string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) {
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		public float volume = 1, minDistance = 1, maxDistance = 500;
		public bool isPlaying { get; private set; }
		public AudioClip lastOneShot { get; private set; }
		public void Play () { isPlaying = clip != null; }
		public void Stop () { isPlaying = false; }
		public void PlayOneShot (AudioClip clip, float volumeScale) { lastOneShot = clip; }
	}

	public class Renderer : Component {
		public bool enabled = true;
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer {
		public Vector3[] positions = new Vector3[2];
		public float startWidth, endWidth;
		public void SetWidth (float start, float end) {
			startWidth = start;
			endWidth = end;
		}
		public void SetPosition (int index, Vector3 position) { positions[index] = position; }
		internal override void Cloned () { positions = (Vector3[])positions.Clone (); }
	}

	public class ParticleEmitter : Component {
		public bool emit = true;
	}

	public class NavMeshAgent : Behaviour {
		public float speed = 3.5f;
		Vector3 target;
		bool moving;
		// Setting a destination starts the agent again after Stop.
		public Vector3 destination {
			get { return target; }
			set {
				target = value;
				moving = true;
			}
		}
		public void Stop () { moving = false; }
		internal void Move () {
			Vector3 d = target - transform.position;
			d.y = 0;
			if (!moving || d.magnitude < 1e-3f) return;
			transform.rotation = Quaternion.Look (d);
			transform.position += d.normalized * Math.Min (speed * Time.deltaTime, d.magnitude);
		}
	}

	public struct AnimatorStateInfo {
		public int nameHash;
	}

	// There is no controller asset: the state stays as it starts, and only the parameters change.
	public class Animator : Behaviour {
		Dictionary<string, bool> bools = new Dictionary<string, bool> ();
		public static int StringToHash (string name) { return name.GetHashCode (); }
		public void SetBool (string name, bool value) { bools[name] = value; }
		public bool GetBool (string name) { bool v; return bools.TryGetValue (name, out v) && v; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo (int layerIndex) { return new AnimatorStateInfo (); }
		internal override void Cloned () { bools = new Dictionary<string, bool> (bools); }
	}
}
