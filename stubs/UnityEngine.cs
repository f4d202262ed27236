// Stand-in for the Unity engine, not the engine: only the members that src/ calls, plus Engine, with which the
// start (example/Program.cs) registers scenes and steps frames. No renderer, no real physics: boxes and rays only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		public static List<GameObject> objects = new List<GameObject> ();
		public static Action[] scenes;
		public static int scene, frame;
		public static bool quit;
		internal static int pending = -1;
		static List<Routine> routines = new List<Routine> ();
		class Routine { public MonoBehaviour owner; public IEnumerator it; public float until; }

		public static void Reset () {
			objects.ForEach (o => o.destroyed = true);
			objects.Clear ();
			routines.Clear ();
			Time.timeScale = 1;
			Time.time = frame = 0;
			quit = false;
			pending = -1;
		}

		public static void Load (int i) {
			pending = -1;
			objects.ForEach (o => o.destroyed |= o.transform.parent == null && !o.kept);
			Sweep ();
			scene = i;
			Console.WriteLine ("Loading scene " + i);
			scenes [i] ();
			Behaviours ().ForEach (b => b.Send ("OnLevelWasLoaded"));
		}

		public static void Step (float dt, KeyCode key) {
			frame++;
			Input.pressed = key;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			List<MonoBehaviour> all = Behaviours ();
			Routine[] waiting = routines.ToArray ();
			foreach (MonoBehaviour b in all.Where (b => !b.started)) {
				b.started = true;
				b.Send ("Start");
			}
			all.ForEach (b => b.Send ("Update"));
			foreach (Routine r in waiting) {
				if (r.owner && Time.time >= r.until) Resume (r);
			}
			all.ForEach (b => b.Send ("LateUpdate"));
			Sweep ();
			if (pending >= 0 && !quit) Load (pending);
		}

		internal static void Start (MonoBehaviour owner, IEnumerator it) {
			Routine r = new Routine { owner = owner, it = it };
			routines.Add (r);
			Resume (r);
		}

		static void Resume (Routine r) {
			if (r.it.MoveNext ()) r.until = Time.time + ((r.it.Current as WaitForSeconds)?.seconds ?? 0);
			else routines.Remove (r);
		}

		static List<MonoBehaviour> Behaviours () =>
			objects.Where (o => o && o.activeInHierarchy).SelectMany (o => o.components.OfType<MonoBehaviour> ()).ToList ();

		static void Sweep () {
			objects.RemoveAll (o => !o);
			routines.RemoveAll (r => !r.owner);
		}
	}

	public class Object {
		// Like the engine's objects, one converts to false once destroyed.
		public static implicit operator bool (Object o) => !ReferenceEquals (o, null) && o.alive;
		internal virtual bool alive => true;

		/// <summary>
		/// Marks the object destroyed at once, so it converts to false right away; Unity only
		/// destroys it after the current Update loop.
		/// </summary>
		public static void Destroy (GameObject o) { o.destroyed = true; }

		public static void DontDestroyOnLoad (GameObject o) { o.kept = true; }

		/// <summary>
		/// Copies only the object's own components, not its children, and each copy is a shallow
		/// clone whose references still point at the original's objects; Unity copies the whole
		/// hierarchy and points references inside it at the copies.
		/// </summary>
		public static GameObject Instantiate (GameObject original) {
			GameObject g = new GameObject (original.name + "(Clone)") { layer = original.layer, activeSelf = original.activeSelf };
			g.transform.position = original.transform.position;
			g.transform.localScale = original.transform.localScale;
			foreach (Component c in original.components.Where (c => !(c is Transform))) g.Attach (c.Copy ());
			return g;
		}
	}

	public class GameObject : Object {
		public string name;
		public int layer;
		public bool activeSelf = true;
		public Transform transform;
		internal bool destroyed, kept;
		internal List<Component> components = new List<Component> ();

		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform> ();
			Engine.objects.Add (this);
		}

		public GameObject gameObject => this;
		GameObject up => transform.parent?.gameObject;
		internal override bool alive => !destroyed && (up == null || up.alive);
		public bool activeInHierarchy => activeSelf && (up == null || up.activeInHierarchy);

		/// <summary>
		/// Only sets the flag; Unity also sends OnEnable or OnDisable.
		/// </summary>
		public void SetActive (bool value) { activeSelf = value; }

		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();

		public T AddComponent<T> () where T : Component, new () {
			T c = new T ();
			Attach (c);
			return c;
		}

		internal void Attach (Component c) {
			c.gameObject = this;
			components.Add (c);
			(c as MonoBehaviour)?.Send ("Awake");
		}

		public static GameObject Find (string name) => Engine.objects.Find (o => o.name == name && o && o.activeInHierarchy);
	}

	public class Component : Object {
		public GameObject gameObject;
		internal bool started;
		public Transform transform => gameObject.transform;
		internal override bool alive => gameObject.alive;

		public T GetComponent<T> () => gameObject.GetComponent<T> ();

		internal Component Copy () {
			Component c = (Component) MemberwiseClone ();
			c.started = false;
			return c;
		}
	}

	public class Transform : Component {
		public Vector3 localPosition, localScale = new Vector3 (1, 1, 1);
		Transform up;

		// A new parent keeps the world position; a child moves with its parent.
		public Transform parent {
			get { return up; }
			set { Vector3 p = position; up = value; position = p; }
		}
		/// <summary>
		/// A child's position is its parent's position plus localPosition, ignoring the parent's
		/// scale and rotation, which Unity applies.
		/// </summary>
		public Vector3 position {
			get { return up == null ? localPosition : up.position + localPosition; }
			set { localPosition = up == null ? value : value - up.position; }
		}

		public void Translate (Vector3 v, Space relativeTo = Space.Self) { position += v; }
	}

	public class MonoBehaviour : Component {
		internal void Send (string message) {
			if (this && gameObject.activeInHierarchy) GetType ().GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (this, null);
		}

		public void StartCoroutine (IEnumerator routine) { Engine.Start (this, routine); }
	}

	public class WaitForSeconds {
		public float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class Animator : Component {
		Dictionary<string, bool> values = new Dictionary<string, bool> ();
		public void SetBool (string name, bool value) { values [name] = value; }
		public bool GetBool (string name) => values.GetValueOrDefault (name);
	}

	public class BoxCollider2D : Component {
		public Vector2 size = new Vector2 (1, 1), offset;
		public Bounds bounds { get {
			Vector3 s = transform.localScale;
			Vector3 c = transform.position + new Vector3 (offset.x * s.x, offset.y * s.y);
			Vector3 h = new Vector3 (Math.Abs (size.x * s.x) / 2, Math.Abs (size.y * s.y) / 2);
			return new Bounds { min = c - h, max = c + h };
		} }
	}

	public struct Bounds { public Vector3 min, max; }
	public struct RaycastHit2D { public BoxCollider2D collider; public float distance; }

	public static class Physics2D {
		// The nearest active box on a layer of the mask; a ray that starts inside a box hits it at distance 0.
		public static RaycastHit2D Raycast (Vector2 origin, Vector2 direction, float distance, LayerMask layerMask) {
			RaycastHit2D hit = new RaycastHit2D ();
			foreach (GameObject o in Engine.objects.Where (o => o && o.activeInHierarchy && (layerMask.value & 1 << o.layer) != 0)) {
				BoxCollider2D box = o.GetComponent<BoxCollider2D> ();
				if (!box) continue;
				Bounds b = box.bounds;
				float near = 0, far = distance;
				if (Slab (origin.x, direction.x, b.min.x, b.max.x, ref near, ref far) && Slab (origin.y, direction.y, b.min.y, b.max.y, ref near, ref far) && (!hit.collider || near < hit.distance)) {
					hit = new RaycastHit2D { collider = box, distance = near };
				}
			}
			return hit;
		}

		static bool Slab (float p, float d, float lo, float hi, ref float near, ref float far) {
			if (d == 0) return p >= lo && p <= hi;
			float a = (lo - p) / d, b = (hi - p) / d;
			near = Math.Max (near, Math.Min (a, b));
			far = Math.Min (far, Math.Max (a, b));
			return near <= far;
		}
	}

	public struct LayerMask {
		public int value;
		public static implicit operator LayerMask (int value) => new LayerMask { value = value };
	}

	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public static Vector2 right => new Vector2 (1, 0);
		public static Vector2 down => new Vector2 (0, -1);
		public static Vector2 operator + (Vector2 a, Vector2 b) => new Vector2 (a.x + b.x, a.y + b.y);
		public static Vector2 operator - (Vector2 a, Vector2 b) => new Vector2 (a.x - b.x, a.y - b.y);
		public static Vector2 operator * (Vector2 a, float f) => new Vector2 (a.x * f, a.y * f);
		public static Vector2 operator / (Vector2 a, float f) => new Vector2 (a.x / f, a.y / f);
		public static implicit operator Vector3 (Vector2 v) => new Vector3 (v.x, v.y);
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3 (0, 0);
		public static Vector3 right => new Vector3 (1, 0);
		public static Vector3 left => new Vector3 (-1, 0);
		public static Vector3 back => new Vector3 (0, 0, -1);
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator * (Vector3 a, float f) => new Vector3 (a.x * f, a.y * f, a.z * f);
		public override string ToString () => string.Format ("({0:F2}, {1:F2}, {2:F2})", x, y, z);
	}

	public struct Rect { }
	public enum Space { World, Self }
	public enum KeyCode { None, Return, Escape, Space, DownArrow }
	public class HideInInspector : Attribute { }

	public static class Mathf {
		public static float Abs (float f) => Math.Abs (f);
		public static float Sign (float f) => f >= 0 ? 1 : -1;
	}

	public static class Time {
		public static float deltaTime, time, timeScale = 1;
	}

	public static class Input {
		public static Dictionary<string, KeyCode> buttons = new Dictionary<string, KeyCode> ();
		public static KeyCode pressed;
		/// <summary>
		/// True only in a frame that was given a key; Unity's anyKey stays true while a key is
		/// held.
		/// </summary>
		public static bool anyKey => pressed != KeyCode.None;
		public static bool GetKeyDown (KeyCode key) => key == pressed;
		public static bool GetButtonDown (string buttonName) => buttons [buttonName] == pressed;
	}

	public static class Debug {
		public static void Log (object message) { Console.WriteLine (message); }
		/// <summary>
		/// Draws nothing here; Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawRay (Vector3 start, Vector3 dir) { }
	}

	public static class Application {
		public static void Quit () { Engine.quit = true; }
	}
}

namespace UnityEngine.SceneManagement {
	public struct Scene { public int buildIndex; }

	public static class SceneManager {
		public static void LoadScene (int sceneBuildIndex) { Engine.pending = sceneBuildIndex; }
		public static Scene GetActiveScene () => new Scene { buildIndex = Engine.scene };
	}
}
