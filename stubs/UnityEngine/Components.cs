// Stands in for the Unity engine: the built-in components and assets that the game uses. Animation,
// sound and the mixer print what they are asked to do; a Dynamic body falls, and nothing collides:
// the host delivers the physics events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Animator : Component
	{
		[NonSerialized] private Dictionary<string, bool> _bools = new Dictionary<string, bool>();
		private Dictionary<string, string> _events = new Dictionary<string, string>();

		/// <summary>Host side: the animation that <paramref name="trigger"/> starts sends <paramref name="method"/> when it ends.</summary>
		public Animator AddEvent(string trigger, string method)
		{
			_events[trigger] = method;
			return this;
		}

		public void SetBool(string name, bool value)
		{
			if (_bools.TryGetValue(name, out var old) ? old == value : !value)
				return;
			_bools[name] = value;
			Engine.Log($"{gameObject.name}: {name} = {value}");
		}

		public void SetTrigger(string name)
		{
			Engine.Log($"{gameObject.name}: {name}");
			if (_events.TryGetValue(name, out var method))
				Engine._events.Add((Time.frameCount + 5, gameObject, method));
		}
	}

	public class AudioSource : Component
	{
		public void Play() => Engine.Log($"play {gameObject.name}");
		public void Stop() => Engine.Log($"stop {gameObject.name}");
	}

	public class Camera : Component
	{
		public float orthographicSize { get; set; } = 5;
	}

	public enum RigidbodyType2D { Dynamic, Kinematic, Static }

	public class Rigidbody2D : Component
	{
		private Vector2 _velocity, _force;

		public RigidbodyType2D bodyType { get; set; }
		public float mass { get; set; } = 1;

		/// <summary>A force over one fixed step.</summary>
		public void AddForce(Vector2 force) => _force = new Vector2(_force.x + force.x, _force.y + force.y);

		internal static void Step()
		{
			float dt = Time.fixedDeltaTime;
			foreach (var body in Engine._objects.ToArray().Where(o => o != null && o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody2D>()))
				if (body != null && body.bodyType == RigidbodyType2D.Dynamic)
				{
					body._velocity = new Vector2(body._velocity.x + body._force.x / body.mass * dt, body._velocity.y + (body._force.y / body.mass - 9.81f) * dt);
					body._force = default;
					body.transform.position += (Vector3)body._velocity * dt;
				}
		}
	}

	public class PhysicsMaterial2D : Object
	{
		public PhysicsMaterial2D(string name) => this.name = name;
	}

	public class Collider2D : Component
	{
		public PhysicsMaterial2D sharedMaterial { get; set; }
	}

	public struct ContactPoint2D
	{
		public ContactPoint2D(float normalImpulse) => this.normalImpulse = normalImpulse;

		public float normalImpulse { get; }
	}

	/// <summary>What one side of a collision is told: the other side's collider and the contacts.</summary>
	public class Collision2D
	{
		public Collision2D(Collider2D collider, params ContactPoint2D[] contacts)
		{
			this.collider = collider;
			this.contacts = contacts;
		}

		public Collider2D collider { get; }
		public ContactPoint2D[] contacts { get; }
	}

	public class Sprite : Object { }

	public class SpriteRenderer : Component
	{
		public Sprite sprite { get; set; }
	}

	public class SpriteMask : Component
	{
		public int frontSortingLayerID { get; set; }
		public int backSortingLayerID { get; set; }
	}

	public static class SortingLayer
	{
		/// <summary>Host side: the sorting layers, by id.</summary>
		public static List<string> Names { get; } = new List<string> { "Default" };

		public static int NameToID(string name) => Math.Max(0, Names.IndexOf(name));
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime => .02f;
		public static float fixedDeltaTime => .02f;
		public static int frameCount { get; internal set; }
	}

	public static class Input
	{
		private static bool _down;
		private static int _downFrame;

		/// <summary>Host side: the button goes down or up; the next frame sees it.</summary>
		public static void SetButton(bool down)
		{
			if (down && !_down)
				_downFrame = Time.frameCount + 1;
			_down = down;
		}

		public static bool GetButton(string buttonName) => _down;
		public static bool GetButtonDown(string buttonName) => _down && _downFrame == Time.frameCount;
	}

	public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }

	public static class Application
	{
		public static int targetFrameRate { get; set; }
		public static string streamingAssetsPath => "StreamingAssets";
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

		/// <summary>Host side: true once the game has asked to quit.</summary>
		public static bool quitRequested { get; private set; }

		public static void Quit()
		{
			quitRequested = true;
			Engine.Log("quit");
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
	}

	public static class PlayerPrefs
	{
		private static readonly Dictionary<string, int> _ints = new Dictionary<string, int>();
		private static string _path;

		/// <summary>Host side: the file that keeps the values from one start to the next.</summary>
		public static void Open(string path)
		{
			_path = path;
			if (System.IO.File.Exists(path))
				foreach (var line in System.IO.File.ReadAllLines(path).Select(l => l.Split('=')))
					_ints[line[0]] = int.Parse(line[1]);
		}

		public static int GetInt(string key, int defaultValue) => _ints.TryGetValue(key, out var v) ? v : defaultValue;

		public static void SetInt(string key, int value)
		{
			_ints[key] = value;
			if (_path != null)
				System.IO.File.WriteAllLines(_path, _ints.Select(p => $"{p.Key}={p.Value}"));
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		public AudioMixer(string name) => this.name = name;

		public bool SetFloat(string name, float value)
		{
			Engine.Log($"mixer {this.name}: {name} = {value}");
			return true;
		}
	}
}

namespace UnityEngine.UI
{
	public class Image : Component
	{
		public Sprite sprite { get; set; }
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData { }

	public interface IPointerDownHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IPointerClickHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}
}
