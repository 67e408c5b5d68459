// Stand-in for the Unity engine: not Unity, only the members the game's scripts call, a player
// loop (Engine.Frame) that does what the engine does each frame for active objects, and
// Resources.Load building prefabs from the scripts' serialized fields and src/Assets/Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
	public class SerializeField : Attribute { }

	public class Object
	{
		internal bool destroyed;

		public string name { get; set; }

		/// <summary>
		/// Unity destroys any object, including a component on its own, at the end of the frame.
		/// Here the argument must be a GameObject, which is detached and marked destroyed at once.
		/// </summary>
		public static void Destroy(Object obj)
		{
			var gameObject = (GameObject)obj;
			gameObject.transform.SetParent(null);
			gameObject.MarkDestroyed();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObject.components.OfType<T>().ToArray(); }
	}

	public class Behaviour : Component { }

	public class MonoBehaviour : Behaviour
	{
		class Invoke { public MethodInfo method; public double next; public double rate; }
		class Routine { public IEnumerator enumerator; public double resume; }

		readonly List<Invoke> invokes = new List<Invoke>();
		readonly List<Routine> routines = new List<Routine>();

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			var method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			invokes.Add(new Invoke { method = method, next = Engine.Now + time, rate = repeatRate });
		}

		public void StartCoroutine(IEnumerator routine)
		{
			var item = new Routine { enumerator = routine };
			routines.Add(item);
			Step(item);
		}

		void Step(Routine routine)
		{
			if(!routine.enumerator.MoveNext())
				routines.Remove(routine);
			else
				routine.resume = routine.enumerator.Current is WaitForSeconds ? Engine.Now + ((WaitForSeconds)routine.enumerator.Current).seconds : 0;
		}

		internal void Tick()
		{
			var update = GetType().GetMethod("Update", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if(update != null)
				update.Invoke(this, null);
			foreach(var invoke in invokes.ToArray())
			{
				if(Engine.Now < invoke.next || destroyed)
					continue;
				invoke.next = Engine.Now + invoke.rate;
				invoke.method.Invoke(this, null);
			}
			// Unity stops coroutines when their GameObject is deactivated. Here Frame only skips
			// inactive objects, so a coroutine waits and resumes once the object is active again.
			foreach(var routine in routines.ToArray())
				if(Engine.Now >= routine.resume && !destroyed)
					Step(routine);
		}
	}

	/// <summary>
	/// The player loop: each frame, for every active object, its Update, its due InvokeRepeating
	/// calls and its due coroutines, with Time.deltaTime the real time since the last frame.
	/// </summary>
	public static class Engine
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static double last;
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

		internal static double Now { get { return clock.Elapsed.TotalSeconds; } }

		public static void Frame()
		{
			var now = Now;
			Time.deltaTime = (float)(now - last);
			last = now;
			foreach(var behaviour in behaviours.ToArray())
				if(!behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
					behaviour.Tick();
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		bool active = true;

		public RectTransform transform { get; private set; }

		public GameObject(string name)
		{
			this.name = name;
			transform = (RectTransform)Attach(typeof(RectTransform));
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		/// <summary>
		/// Only sets the flag; Unity also calls OnEnable or OnDisable on the object's behaviours.
		/// </summary>
		public void SetActive(bool value) { active = value; }

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			var component = Attach(type);
			Call(component, "Awake");
			return component;
		}

		internal Component Attach(Type type)
		{
			var component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			if(component is MonoBehaviour)
				Engine.behaviours.Add((MonoBehaviour)component);
			return component;
		}

		/// <summary>Calls the component's own method of that name, as the engine calls Awake and OnDestroy.</summary>
		internal static void Call(Component component, string name)
		{
			var method = component.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if(method != null)
				method.Invoke(component, null);
		}

		internal void MarkDestroyed()
		{
			destroyed = true;
			foreach(var component in components)
			{
				component.destroyed = true;
				if(component is MonoBehaviour && Engine.behaviours.Remove((MonoBehaviour)component))
					Call(component, "OnDestroy");
			}
			foreach(Transform child in transform)
				child.gameObject.MarkDestroyed();
		}
	}

	public class Transform : Component, IEnumerable
	{
		readonly List<Transform> children = new List<Transform>();

		public Transform parent { get; private set; }
		public Vector3 localScale { get; set; } = Vector3.one;

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if(parent != null)
				parent.children.Remove(this);
			parent = p;
			if(p != null)
				p.children.Add(this);
		}

		public void SetAsFirstSibling()
		{
			parent.children.Remove(this);
			parent.children.Insert(0, this);
		}

		public Transform Find(string path)
		{
			var found = this;
			foreach(var part in path.Split('/'))
			{
				found = found == null ? null : found.children.FirstOrDefault(c => c.gameObject.name == part);
			}
			return found;
		}

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition { get; set; }
		public Vector2 sizeDelta { get; set; }
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero { get { return new Vector2(0, 0); } }

		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0}, {1})", x, y); }
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y) : this(x, y, 0) { }
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 one { get { return new Vector3(1, 1, 1); } }

		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", x, y, z); }
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color red { get { return new Color(1, 0, 0, 1); } }

		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:0.###}, {1:0.###}, {2:0.###}, {3:0.###})", r, g, b, a); }
	}

	public static class Mathf
	{
		public const float Epsilon = float.Epsilon;
		public static float Max(float a, float b) { return Math.Max(a, b); }
	}

	public static class Screen
	{
		/// <summary>
		/// These are fixed, settable values here; in Unity they are read-only and report the real
		/// screen.
		/// </summary>
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Application
	{
		/// <summary>
		/// Always true here; Unity reports false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogFormat(string format, params object[] args) { Console.WriteLine(format, args); }
	}

	public class Sprite : Object { }

	public class TextAsset : Object
	{
		public string text { get; set; }
	}

	public class AudioSource : Behaviour
	{
		public bool isPlaying { get; private set; }

		/// <summary>
		/// Nothing sounds, and isPlaying stays true until Stop, whereas Unity clears it when the
		/// clip ends.
		/// </summary>
		public void Play()
		{
			isPlaying = true;
			Debug.Log(name + " playing");
		}

		public void Stop()
		{
			isPlaying = false;
			Debug.Log(name + " stopped");
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>
	/// Text assets are the .json files under src/Assets/Resources; a sprite is a blank placeholder
	/// named by its path; a prefab is an object holding the component named by the path's last
	/// segment, with a child for each serialized component field and the values of
	/// &lt;path&gt;.json where it exists.
	/// </summary>
	public static class Resources
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true, Converters = { new JsonStringEnumConverter() } };

		/// <summary>
		/// Unity returns null for a missing path and the same loaded asset on each call. Here a
		/// prefab is built anew on each call, and the load fails when no component type is named
		/// after the path's last segment.
		/// </summary>
		public static T Load<T>(string path) where T : Object
		{
			if(typeof(T) == typeof(Sprite))
				return new Sprite { name = path } as T;
			var file = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", path + ".json");
			if(typeof(T) == typeof(TextAsset))
				return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } as T : null;

			var name = Path.GetFileName(path);
			var gameObject = new GameObject(name);
			var component = gameObject.Attach(typeof(Resources).Assembly.GetTypes().First(t => t.Name == name && typeof(Component).IsAssignableFrom(t)));
			var values = File.Exists(file) ? JsonDocument.Parse(File.ReadAllText(file)).RootElement : default(JsonElement);
			for(var type = component.GetType(); type != null; type = type.BaseType)
			{
				foreach(var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					var value = default(JsonElement);
					var hasValue = values.ValueKind == JsonValueKind.Object && values.TryGetProperty(field.Name, out value);
					if(field.IsDefined(typeof(SerializeField)) && typeof(Component).IsAssignableFrom(field.FieldType))
					{
						var child = Child(gameObject, field.Name, field.FieldType);
						field.SetValue(component, child);
						if(hasValue)
							foreach(var member in value.EnumerateObject())
							{
								var property = child.GetType().GetProperty(member.Name);
								property.SetValue(child, member.Value.Deserialize(property.PropertyType, options));
							}
					}
					else if(hasValue && field.FieldType.IsGenericType && typeof(Component).IsAssignableFrom(field.FieldType.GetGenericArguments()[0]))
					{
						var list = (IList)field.GetValue(component);
						foreach(var child in value.EnumerateArray())
							list.Add(Child(gameObject, child.GetString(), field.FieldType.GetGenericArguments()[0]));
					}
					else if(hasValue)
						field.SetValue(component, value.Deserialize(field.FieldType, options));
				}
			}
			// Unity does not run Awake on a loaded prefab, only on its instances; here Awake runs
			// on the returned object itself.
			GameObject.Call(component, "Awake");
			return gameObject as T;
		}

		static Component Child(GameObject parent, string name, Type type)
		{
			var child = new GameObject(name);
			child.transform.SetParent(parent.transform);
			return type == typeof(RectTransform) ? child.transform : child.Attach(type);
		}
	}
}
