// A plain stand-in for the Unity engine (and the UnityScript runtime's parseInt), which no
// registry serves: only the members that src/ calls, plus a player loop (Engine) that a host
// drives frame by frame. It is no physics solver or renderer: bodies move by their velocity,
// colliders are spheres, and GUI elements are rectangles that nothing draws.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class HideInInspector : Attribute {}
	public enum RuntimePlatform { LinuxPlayer, Android }
	public enum KeyCode { Escape }
	public enum TouchPhase { Began, Ended }

	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3();
		public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
	}

	public struct Quaternion {
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);
		static Quaternion Axis(float degrees, float ax, float ay, float az) {
			float h = degrees * Mathf.PI / 360f, s = MathF.Sin(h);
			return new Quaternion(ax * s, ay * s, az * s, MathF.Cos(h));
		}
		// Unity's order: z, then x, then y.
		public static Quaternion Euler(float x, float y, float z) => Axis(y, 0, 1, 0) * Axis(x, 1, 0, 0) * Axis(z, 0, 0, 1);
		public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
		public static Quaternion LookRotation(Vector3 forward) {
			float flat = MathF.Sqrt(forward.x * forward.x + forward.z * forward.z);
			return Euler(-MathF.Atan2(forward.y, flat) * 180f / Mathf.PI, MathF.Atan2(forward.x, forward.z) * 180f / Mathf.PI, 0);
		}
		public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		public static Vector3 operator *(Quaternion q, Vector3 v) {
			Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
			return new Vector3(r.x, r.y, r.z);
		}
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public bool Contains(Vector2 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
	}

	public static class Mathf {
		public const float PI = MathF.PI;
		public const float Rad2Deg = 180f / PI;
		public static float Atan2(float y, float x) => MathF.Atan2(y, x);
		public static float Abs(float f) => MathF.Abs(f);
		public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
	}

	public static class Time {
		public static float timeScale = 1, deltaTime, time;
	}

	public static class Debug {
		public static void Log(object message) => Console.WriteLine(message);
		/// <summary>
		/// Draws nothing here; Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) {}
	}

	/// <summary>
	/// Values are kept in memory for this process only and are lost on exit, whereas Unity saves
	/// PlayerPrefs between runs.
	/// </summary>
	public static class PlayerPrefs {
		static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		public static int GetInt(string key) => ints.GetValueOrDefault(key);
		public static void SetInt(string key, int value) => ints[key] = value;
		public static void DeleteAll() => ints.Clear();
	}

	public static class Application {
		public static RuntimePlatform platform;
		public static int loadedLevel;
		// For the host: the level (name or index) asked for last, and whether Quit was called.
		public static object levelRequest;
		public static bool quitRequested;
		/// <summary>
		/// Only records the request for the host; Unity itself loads the level.
		/// </summary>
		public static void LoadLevel(string name) => levelRequest = name;
		public static void LoadLevel(int index) => levelRequest = index;
		/// <summary>
		/// Only sets a flag; Unity closes the player, except in the editor.
		/// </summary>
		public static void Quit() => quitRequested = true;
	}

	public struct Touch {
		public TouchPhase phase;
		public Vector2 position;
	}

	public static class Input {
		// The host sets touches and keys for the next frame; Engine.Frame takes them.
		public static readonly List<Touch> nextTouches = new List<Touch>();
		public static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
		public static Touch[] touches = new Touch[0];
		static KeyCode[] keys = new KeyCode[0];
		public static int touchCount => touches.Length;
		public static bool GetKey(KeyCode key) => keys.Contains(key);
		// On a phone a touch that begins is also the mouse button going down.
		public static bool GetMouseButtonDown(int button) => touches.Any(t => t.phase == TouchPhase.Began);
		internal static void NextFrame() {
			touches = nextTouches.ToArray();
			keys = nextKeys.ToArray();
			nextTouches.Clear();
			nextKeys.Clear();
		}
	}

	public class WaitForSeconds {
		public readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class GameObject {
		public string name, tag = "Untagged";
		public int layer;
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component>();
		bool self = true;

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}
		public bool activeInHierarchy => self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public bool active { get => activeInHierarchy; set => self = value; }
		public void SetActive(bool value) => self = value;
		public T AddComponent<T>() where T : Component, new() {
			T c = new T { gameObject = this };
			components.Add(c);
			return c;
		}
		public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		/// <summary>
		/// A target with no method of that name is silently skipped, whereas Unity's default
		/// SendMessage logs an error when there is no receiver.
		/// </summary>
		public void SendMessage(string methodName, object value = null) => Engine.Call(this, methodName, value);
	}

	public class Component {
		public GameObject gameObject { get; internal set; }
		internal bool started;
		public Transform transform => gameObject.transform;
		public string name => gameObject.name;
		public bool active { get => gameObject.active; set => gameObject.active = value; }
		public Rigidbody rigidbody => gameObject.GetComponent<Rigidbody>();
		public AudioSource audio => gameObject.GetComponent<AudioSource>();
		public Collider collider => gameObject.GetComponent<Collider>();
	}

	public class MonoBehaviour : Component {
		public void StartCoroutine(IEnumerator routine) => Engine.Resume(routine);
	}

	public class Transform : Component {
		Transform parentTransform;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		Vector3 euler;
		public Transform parent {
			get => parentTransform;
			set { Vector3 p = position; Quaternion r = rotation; parentTransform = value; position = p; rotation = r; }
		}
		public Vector3 position {
			get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
			set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
		}
		public Quaternion rotation {
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
		}
		public Vector3 localEulerAngles {
			get => euler;
			set { euler = value; localRotation = Quaternion.Euler(value); }
		}
		public Vector3 forward => rotation * new Vector3(0, 0, 1);
		public Vector3 InverseTransformPoint(Vector3 point) => Quaternion.Inverse(rotation) * (point - position);
	}

	public class Rigidbody : Component {
		public float mass = 1, drag;
		public bool useGravity = true;
		public Vector3 velocity, centerOfMass, inertiaTensor;
		public Quaternion inertiaTensorRotation = Quaternion.identity;
		Vector3 force;
		public Vector3 position { get => transform.position; set => transform.position = value; }
		public void AddRelativeForce(float x, float y, float z) => force = force + transform.rotation * new Vector3(x, y, z);
		public void MoveRotation(Quaternion rot) => transform.rotation = rot;
		/// <summary>
		/// No gravity is applied whatever useGravity says, and forces never rotate the body, unlike
		/// Unity's physics.
		/// </summary>
		internal void Step(float dt) {
			velocity = (velocity + force * (dt / mass)) * MathF.Max(0, 1 - drag * dt);
			force = Vector3.zero;
			position = position + velocity * dt;
		}
	}

	public class Collider : Component {
		public float radius = 0.5f;
		public bool isTrigger;
		// The body this collider moves with: its own object's or the nearest parent's.
		internal Rigidbody body {
			get { for (Transform t = transform; t != null; t = t.parent) if (t.rigidbody != null) return t.rigidbody; return null; }
		}
	}

	public struct ContactPoint {
		public Collider thisCollider, otherCollider;
	}

	public class Collision {
		public Collider collider;
		public ContactPoint[] contacts;
	}

	public struct RaycastHit {
		public Collider collider;
	}

	public static class Physics {
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) {
			hitInfo = new RaycastHit();
			Vector3 d = direction * (1 / direction.magnitude);
			float nearest = distance;
			// A sphere that contains the origin counts as hit at its far side, whereas Unity's
			// raycasts do not detect colliders that contain the origin.
			foreach (Collider c in Engine.Colliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0)) {
				Vector3 oc = c.transform.position - origin;
				float along = Vector3.Dot(oc, d), off = Vector3.Dot(oc, oc) - along * along;
				if (off > c.radius * c.radius) continue;
				float half = MathF.Sqrt(c.radius * c.radius - off);
				float t = along - half >= 0 ? along - half : along + half;
				if (t >= 0 && t <= nearest) { nearest = t; hitInfo.collider = c; }
			}
			return hitInfo.collider != null;
		}
	}

	public class AudioClip { public string name; }
	public class Texture2D { public string name; }

	public class AudioSource : Component {
		public bool isPlaying;
		public int oneShots;
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public void PlayOneShot(AudioClip clip) => oneShots++;
	}

	public class GUITexture : Component {
		public Texture2D texture;
		public Rect pixelInset;
		/// <summary>
		/// Tests only the inset rectangle and ignores the transform's position and scale, which
		/// Unity's GUITexture also uses.
		/// </summary>
		public bool HitTest(Vector2 screenPosition) => pixelInset.Contains(screenPosition);
	}

	public class GUIText : Component { public string text; }

	/// <summary>The host's side: the scene's objects and the player loop.</summary>
	public static class Engine {
		public const float frameTime = 0.02f;
		public static readonly List<GameObject> objects = new List<GameObject>();
		// Scaled game time in microseconds, so that a wait ends on the frame it should.
		static long clock;
		static readonly List<(IEnumerator routine, long at)> waiting = new List<(IEnumerator, long)>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Drops the scene, as loading another one does.</summary>
		public static void Clear() { objects.Clear(); waiting.Clear(); touching.Clear(); }

		public static void Frame() {
			long step = (long)Math.Round(frameTime * 1e6 * Time.timeScale);
			clock += step;
			Time.deltaTime = step / 1e6f;
			Time.time = clock / 1e6f;
			Input.NextFrame();
			List<Component> starting = Live().Where(c => !c.started).ToList();
			// Awake runs here on the first frame the object is active, together with Start, and
			// not when the object is created as in Unity.
			foreach (Component c in starting) { c.started = true; Call(c, "Awake"); }
			foreach (Component c in starting)
				if (Call(c, "Start") is IEnumerator routine) Resume(routine);
			Send("FixedUpdate");
			foreach (Rigidbody body in Live().OfType<Rigidbody>()) body.Step(Time.deltaTime);
			Contacts();
			Send("Update");
			foreach (var w in waiting.Where(w => w.at <= clock).ToList()) {
				waiting.Remove(w);
				Resume(w.routine);
			}
		}

		static IEnumerable<Component> Live() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).ToList();
		internal static IEnumerable<Collider> Colliders() => Live().OfType<Collider>();
		static void Send(string message) { foreach (Component c in Live()) if (c.gameObject.activeInHierarchy) Call(c, message); }

		internal static object Call(Component c, string name, object arg = null) {
			if (!methods.TryGetValue((c.GetType(), name), out MethodInfo m))
				methods[(c.GetType(), name)] = m = c.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			return m?.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
		}

		internal static void Resume(IEnumerator routine) {
			// Any yield other than WaitForSeconds resumes at the current clock. A coroutine
			// started during Update therefore continues later in the same frame, where Unity would
			// wait for the next frame.
			if (routine.MoveNext())
				waiting.Add((routine, clock + (long)Math.Round((routine.Current as WaitForSeconds)?.seconds * 1e6 ?? 0)));
		}

		// Overlapping spheres that move with different bodies, at least one of them a rigidbody.
		static void Contacts() {
			List<Collider> all = Colliders().ToList();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++) {
					Collider a = all[i], b = all[j];
					Rigidbody ra = a.body, rb = b.body;
					// Overlapping solid colliders are only reported and never pushed apart, and no
					// exit messages are sent, unlike Unity.
					if (ra == rb || Vector3.Distance(a.transform.position, b.transform.position) >= a.radius + b.radius) continue;
					now.Add((a, b));
					bool isNew = !touching.Contains((a, b));
					if (a.isTrigger || b.isTrigger) {
						if (!isNew) continue;
						Call(Owner(a), "OnTriggerEnter", b);
						Call(Owner(b), "OnTriggerEnter", a);
					} else {
						Collide(a, b, isNew);
						Collide(b, a, isNew);
					}
				}
			touching = now;
		}

		static GameObject Owner(Collider c) => c.body?.gameObject ?? c.gameObject;
		internal static void Call(GameObject target, string message, object arg) { foreach (Component c in target.components.ToList()) Call(c, message, arg); }

		static void Collide(Collider self, Collider other, bool isNew) {
			var collision = new Collision { collider = other, contacts = new[] { new ContactPoint { thisCollider = self, otherCollider = other } } };
			if (isNew) Call(Owner(self), "OnCollisionEnter", collision);
			Call(Owner(self), "OnCollisionStay", collision);
		}
	}
}

namespace UnityScript.Lang {
	public static class UnityBuiltins {
		public static int parseInt(float value) => (int)value;
	}
}
