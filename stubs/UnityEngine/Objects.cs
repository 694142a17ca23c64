// Stand-in for the Unity engine: game objects, their components and the message calls that run them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	public class Object {
		public string name;
		private bool destroyed;

		/// <summary>A destroyed object tests false, as in Unity.</summary>
		public static implicit operator bool(Object obj) { return obj != null && !obj.destroyed; }

		public static T Instantiate<T>(T original) where T : Component {
			GameObject copy = new GameObject(original.gameObject.name + "(Clone)");
			foreach (Component part in original.gameObject.components) {
				if (!(part is Transform)) copy.Attach((Component)part.MemberwiseClone());
			}
			copy.transform.position = original.transform.position;
			return copy.GetComponent<T>();
		}

		/// <summary>Takes the object out of the scene and sends OnDestroy to its components.</summary>
		public static void Destroy(Object obj) {
			GameObject gameObject = (GameObject)obj;
			GameObject.live.Remove(gameObject);
			gameObject.SendMessage("OnDestroy");
			gameObject.destroyed = true;
			gameObject.components.ForEach(c => c.destroyed = true);
		}

		public static T FindObjectOfType<T>() where T : Component {
			GameObject found = GameObject.live.Find(go => go.activeSelf && go.GetComponent<T>());
			return found ? found.GetComponent<T>() : null;
		}
	}

	public class GameObject : Object {
		/// <summary>The live objects of the loaded scene.</summary>
		public static readonly List<GameObject> live = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		public bool activeSelf { get; private set; } = true;
		public Transform transform { get { return GetComponent<Transform>(); } }

		public GameObject(string name) {
			this.name = name;
			live.Add(this);
			AddComponent<Transform>();
		}

		public T AddComponent<T>() where T : Component, new() { return Attach(new T()); }
		public T GetComponent<T>() where T : Component { return (T)components.Find(c => c is T); }
		/// <summary>
		/// Unlike Unity, this neither affects children nor calls OnEnable or OnDisable.
		/// </summary>
		public void SetActive(bool value) { activeSelf = value; }

		/// <summary>Calls the named method, private or not, on every component that has it.</summary>
		public void SendMessage(string methodName, object value = null) {
			foreach (Component c in components.ToArray()) {
				MethodInfo method = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (method != null) method.Invoke(c, value == null ? null : new[] { value });
			}
		}

		internal T Attach<T>(T component) where T : Component {
			component.gameObject = this;
			components.Add(component);
			return component;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour { }

	public class Transform : Component {
		public Vector3 position, eulerAngles;
		public Transform parent;
		public Vector3 forward { get { return new Vector3(Sin(), 0, Cos()); } }
		public Vector3 right { get { return new Vector3(Cos(), 0, -Sin()); } }
		private float Sin() { return (float)Math.Sin(eulerAngles.y * Math.PI / 180); }
		private float Cos() { return (float)Math.Cos(eulerAngles.y * Math.PI / 180); }
	}

	public class Camera : Behaviour {
		public float fieldOfView = 60f;
		/// <summary>
		/// Unlike Unity, which looks for the MainCamera tag, this returns the first active camera.
		/// </summary>
		public static Camera main { get { return FindObjectOfType<Camera>(); } }
	}

	public class Animator : Behaviour {
		private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public bool GetBool(string name) { return bools.TryGetValue(name, out bool value) && value; }
		public void SetBool(string name, bool value) { bools[name] = value; }
	}

	public class CharacterController : Collider {
		private float moveTime = -1f;
		private Vector3 step;

		/// <summary>Moves by the horizontal speed over this frame; the y part is ignored. A later
		/// call in the same frame takes the place of the earlier one.</summary>
		public void SimpleMove(Vector3 speed) {
			if (moveTime == Time.time) transform.position -= step;
			moveTime = Time.time;
			step = new Vector3(speed.x, 0, speed.z) * Time.deltaTime;
			transform.position += step;
		}
	}

	public enum ForceMode { Impulse }

	public class Rigidbody : Component {
		public bool isKinematic;
		public float mass = 1f;
		public Vector3 velocity;
		/// <summary>
		/// Unlike Unity, this ignores the mode and isKinematic, and always adds force divided by
		/// mass.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode) { velocity += force * (1f / mass); }
	}

	public class Collider : Component {
		public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }
	}

	public class ControllerColliderHit {
		public Collider collider;
		public Vector3 moveDirection;
	}

	public class ParticleSystem : Component {
		public bool loop, enableEmission;
		public bool isPlaying { get; private set; }
		public void Play(bool withChildren = true) { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class AudioClip : Object { }

	public static class AudioSource {
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { Console.WriteLine("[sound] " + clip.name); }
	}

	public class Texture2D : Object {
		private Color[] pixels;
		public Texture2D(int width, int height) { pixels = new Color[width * height]; }
		public void SetPixels(Color[] colors) { pixels = colors; }
		public void Apply() { }
	}
}
