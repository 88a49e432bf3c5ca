// A plain stand-in for Unity's engine, not Unity itself: only the part of its API that src/ and host/
// call, with a small frame loop (Engine) that sends the scripts their messages as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public static class Engine
	{
		public const double dt = 0.02;
		public static double time;
		// Scene builders by index: 0 the menu, up to 32, the highest that StartLevel can load (level 26 of chapter 4).
		public static readonly Action[] scenes = new Action[33];
		internal static int next = -1;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
		static readonly List<(MonoBehaviour owner, IEnumerator it, double at)> routines = new List<(MonoBehaviour, IEnumerator, double)>();
		internal static readonly List<(MonoBehaviour owner, string name, double at)> invokes = new List<(MonoBehaviour, string, double)>();

		public static IEnumerable<T> All<T>() => objects.ToArray().SelectMany(o => o.components).OfType<T>();

		internal static void Send(Component c, string name, params object[] args)
		{
			MethodInfo m = c.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			try
			{
				if (m != null && m.Invoke(c, args) is IEnumerator it)
				{
					((MonoBehaviour)c).StartCoroutine(it);
				}
			}
			catch (TargetInvocationException e)
			{
				// Unity logs a script's exception and goes on with the frame.
				Debug.Log("Exception: " + e.InnerException);
			}
		}

		internal static void Step(MonoBehaviour owner, IEnumerator it)
		{
			if (it.MoveNext())
			{
				routines.Add((owner, it, time + (it.Current is WaitForSeconds w ? w.seconds : dt / 2)));
			}
		}

		// Destroys the scene, builds scene i and wakes its scripts (Awake, then OnEnable unless Awake destroyed it).
		public static void Load(int i)
		{
			next = -1;
			foreach (GameObject o in objects.ToArray())
			{
				if (!o.kept)
				{
					Object.DestroyImmediate(o);
				}
			}
			Application.loadedLevel = i;
			scenes[i]();
			while (pending.Count > 0)
			{
				MonoBehaviour b = pending[0];
				pending.RemoveAt(0);
				// Awake and OnEnable reach every new script in this stub, even one on an inactive
				// object, which Unity wakes only once it is active.
				Send(b, "Awake");
				if (b)
				{
					Send(b, "OnEnable");
				}
			}
		}

		public static void Frame()
		{
			time += dt;
			GUI.drawn.Clear();
			MonoBehaviour[] live = All<MonoBehaviour>().Where(b => b.gameObject.activeInHierarchy).ToArray();
			foreach (MonoBehaviour b in live.Where(b => !b.started))
			{
				b.started = true;
				Send(b, "Start");
			}
			foreach (MonoBehaviour b in live.Where(b => b))
			{
				Send(b, "Update");
			}
			foreach (var r in routines.ToArray().Where(r => r.at <= time + 1e-6))
			{
				routines.Remove(r);
				if (r.owner)
				{
					Step(r.owner, r.it);
				}
			}
			foreach (var i in invokes.ToArray().Where(i => i.at <= time + 1e-6))
			{
				invokes.Remove(i);
				if (i.owner)
				{
					Send(i.owner, i.name);
				}
			}
			foreach (MonoBehaviour b in live.Where(b => b))
			{
				Send(b, "OnGUI");
			}
			Input.pressed = false;
			Input.keysDown.Clear();
			if (next >= 0)
			{
				Load(next);
			}
		}
	}

	public class Object
	{
		public string name;
		internal bool destroyed;
		internal virtual bool Dead => destroyed;

		public static implicit operator bool(Object o) => o is not null && !o.Dead;

		public static void DestroyImmediate(Object o)
		{
			// Only a GameObject can be passed here, and any other Object fails this cast, whereas
			// Unity's DestroyImmediate also destroys components.
			GameObject go = (GameObject)o;
			go.destroyed = true;
			Engine.objects.Remove(go);
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>())
			{
				Engine.Send(b, "OnDisable");
			}
		}

		public static void DontDestroyOnLoad(Object o) => ((GameObject)o).kept = true;
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool kept;
		bool active = true;
		public string tag = "Untagged";
		public Transform transform;

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public GameObject gameObject => this;
		public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		/// <summary>
		/// This only flips the flag: no OnEnable or OnDisable is sent, unlike Unity's SetActive.
		/// </summary>
		public void SetActive(bool value) => active = value;
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T { gameObject = this };
			// As Unity's serializer does, a null public field of a [Serializable] class gets an instance.
			foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (f.FieldType.IsDefined(typeof(SerializableAttribute), false) && f.FieldType.GetConstructor(Type.EmptyTypes) != null && f.GetValue(c) == null)
				{
					f.SetValue(c, Activator.CreateInstance(f.FieldType));
				}
			}
			components.Add(c);
			if (c is MonoBehaviour b)
			{
				Engine.pending.Add(b);
			}
			return c;
		}

		/// <summary>
		/// A method that no component has is skipped silently, whereas Unity by default logs an
		/// error when a message finds no receiver.
		/// </summary>
		public void SendMessage(string methodName, params object[] args)
		{
			foreach (Component c in components.ToArray())
			{
				Engine.Send(c, methodName, args);
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		internal override bool Dead => gameObject.destroyed;
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class MonoBehaviour : Component
	{
		internal bool started;
		public void StartCoroutine(IEnumerator routine) => Engine.Step(this, routine);
		public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Engine.time + time));
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Transform parent;
		public void SetParent(Transform p) => parent = p;
	}

	public class HideInInspector : Attribute { }
	public class WaitForEndOfFrame { }

	public class WaitForSeconds
	{
		public readonly float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => default;
		public static Vector3 forward => new Vector3(0, 0, 1);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
		public override bool Equals(object o) => o is Vector3 v && v == this;
		public override int GetHashCode() => (x, y, z).GetHashCode();
		public static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public bool Contains(Vector2 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
	}

	public class Texture : Object { }
	public class Sprite : Object { }
	public class Shader : Object { }

	public class Material : Object
	{
		public Color color;
		/// <summary>
		/// The shader argument is ignored.
		/// </summary>
		public Material(Shader shader) { }
	}

	public class LineRenderer : Component
	{
		public float startWidth, endWidth;
		public Material material;
		public int positionCount;
		public bool useWorldSpace = true;
		public Vector3[] positions;
		public void SetPositions(Vector3[] positions) => this.positions = positions;
	}

	public class SpriteRenderer : Component { public Sprite sprite; }
	public class Rigidbody2D : Component { public float gravityScale = 1; }
	public class Collider2D : Component { }
	public class PolygonCollider2D : Collider2D { public Vector2[] points; }
	public struct RaycastHit2D { public Collider2D collider; }

	public static class Physics2D
	{
		// The first polygon collider whose outline the segment from a to b crosses.
		public static RaycastHit2D Linecast(Vector2 a, Vector2 b)
		{
			// Only polygon colliders are tested and the first in object order wins, whereas Unity
			// returns the hit nearest to a among all 2D colliders.
			foreach (PolygonCollider2D c in Engine.All<PolygonCollider2D>().Where(c => c.points != null))
			{
				for (int i = 0; i < c.points.Length; i++)
				{
					Vector2 p = c.points[i], q = c.points[(i + 1) % c.points.Length];
					if (Side(a, b, p) * Side(a, b, q) <= 0 && Side(p, q, a) * Side(p, q, b) <= 0)
					{
						return new RaycastHit2D { collider = c };
					}
				}
			}
			return default;
		}

		static int Side(Vector2 p, Vector2 q, Vector2 r) => Math.Sign((q.x - p.x) * (r.y - p.y) - (q.y - p.y) * (r.x - p.x));
	}

	public class Camera : Component
	{
		const float size = 5;
		public static Camera main => Engine.All<Camera>().FirstOrDefault();

		// An orthographic camera at z -10 looking at the origin.
		public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3((p.x / Screen.width - 0.5f) * 2 * size * Screen.width / Screen.height, (p.y / Screen.height - 0.5f) * 2 * size, p.z - 10);
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed portrait size, whereas Unity reports the real screen's size.
		/// </summary>
		public const int width = 720, height = 1280;
	}

	public enum KeyCode { Space, Escape }
	public enum ScaleMode { StretchToFill }

	public static class Input
	{
		public static Vector3 mousePosition;
		internal static bool button, pressed;
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		/// <summary>
		/// The button number is ignored: every button reads the one held flag.
		/// </summary>
		public static bool GetMouseButton(int button) => Input.button;
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
	}

	public static class GUI
	{
		internal static readonly List<Texture> drawn = new List<Texture>();
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) => drawn.Add(image);
		// GUI rectangles count from the top of the screen, the mouse from the bottom.
		public static bool Button(Rect position, Texture image) => Input.pressed && position.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
	}

	public static class PlayerPrefs
	{
		const string file = "PlayerPrefs.txt";
		static Dictionary<string, int> prefs;

		internal static SortedDictionary<string, int> Saved => new SortedDictionary<string, int>(All);
		static Dictionary<string, int> All => prefs ??= File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
		public static int GetInt(string key, int defaultValue = 0) => All.TryGetValue(key, out int v) ? v : defaultValue;

		/// <summary>
		/// Each change is written to the file at once, whereas Unity keeps changes in memory until
		/// PlayerPrefs.Save or quit.
		/// </summary>
		public static void SetInt(string key, int value)
		{
			All[key] = value;
			Save();
		}

		public static void DeleteAll()
		{
			All.Clear();
			Save();
		}

		static void Save() => File.WriteAllLines(file, All.Select(p => p.Key + "=" + p.Value));
	}

	public static class Application
	{
		public static int loadedLevel;
		internal static bool quit;
		public static void LoadLevel(int index) => Engine.next = index;
		/// <summary>
		/// The link is only logged and nothing is opened.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			quit = true;
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();
		public static int Range(int min, int max) => random.Next(min, max);
	}

	/// <summary>
	/// Play has an empty body and makes no sound.
	/// </summary>
	public class AudioSource : Component { public void Play() { } }
	public static class AudioListener { public static float volume = 1; }

	// Downloads at construction. WWW_ROOT, when set, replaces each URL's scheme and host, so the
	// promo server that the code names can be a folder or a loopback server on this machine.
	public class WWW
	{
		static readonly HttpClient http = new HttpClient();
		public string text, error;
		public Texture texture;

		public WWW(string url)
		{
			try
			{
				string root = Environment.GetEnvironmentVariable("WWW_ROOT");
				Uri uri = string.IsNullOrEmpty(root) ? new Uri(url) : new Uri(root.TrimEnd('/') + new Uri(url).PathAndQuery);
				byte[] bytes = uri.IsFile ? File.ReadAllBytes(uri.LocalPath) : http.GetByteArrayAsync(uri).Result;
				text = Encoding.UTF8.GetString(bytes);
				if (bytes.Length > 2 && (bytes[0] == 0x89 && bytes[1] == 'P' && bytes[2] == 'N' || bytes[0] == 0xFF && bytes[1] == 0xD8 && bytes[2] == 0xFF))
				{
					texture = new Texture { name = url };
				}
			}
			catch (Exception e)
			{
				error = e.GetBaseException().Message;
			}
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Component { public string text; }
	public class Button : Component { public bool interactable = true; }
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : Component
	{
		public static EventSystem current => Engine.All<EventSystem>().FirstOrDefault();
		/// <summary>
		/// Always false here, unlike Unity, which checks whether UI lies under the pointer.
		/// </summary>
		public bool IsPointerOverGameObject() => false;
	}
}

namespace UnityEngine.SceneManagement { }

namespace UnityEngine.Advertisements
{
	// A plain stand-in for Unity Ads: no real ad is fetched.
	public static class Advertisement
	{
		/// <summary>
		/// Fixed at true on every platform in this stub.
		/// </summary>
		public static bool isSupported => true;
		public static bool isInitialized { get; private set; }
		public static bool IsReady() => isInitialized;
		public static void Show() => Debug.Log("Unity Ads: video ad shown");

		public static void Initialize(string gameId, bool testMode = false)
		{
			isInitialized = true;
			Debug.Log("Unity Ads initialised: " + gameId);
		}
	}
}
