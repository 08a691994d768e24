// Stands in for the Unity engine: objects, components and the transform hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		internal bool _destroyed;

		public string name { get; set; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a._destroyed, bNull = b is null || b._destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => other is Object o ? this == o : other is null && this == null;
		public override int GetHashCode() => base.GetHashCode();
		/// <summary>
		/// Gives only the name, where Unity's ToString adds the object's type in parentheses after
		/// it.
		/// </summary>
		public override string ToString() => name;

		public static T Instantiate<T>(T original) where T : Object =>
			Engine.Clone(original, null, SceneManager._active, null);

		public static T Instantiate<T>(T original, Transform parent) where T : Object =>
			Engine.Clone(original, parent, parent == null ? SceneManager._active : parent.gameObject._scene, null);

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
			Engine.Clone(original, null, SceneManager._active, t =>
			{
				t.localPosition = position;
				t.localRotation = rotation;
			});

		public static void Destroy(Object obj) => Engine._toDestroy.Add(obj);

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? ((Component)target).gameObject;
			foreach (var t in go.transform.Hierarchy())
				t.gameObject._scene = SceneManager._dontDestroyOnLoad;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal SceneData _scene;
		internal bool _activeSelf = true;

		/// <summary>Host side: made while a scene is being built, it belongs to that scene; otherwise it is an asset.</summary>
		public GameObject(string name)
		{
			this.name = name;
			_scene = SceneManager._building;
			if (_scene != null)
				Engine._objects.Add(this);
			AddComponent<Transform>();
		}

		public Transform transform => (Transform)_components[0];
		public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>Host side.</summary>
		public void SetActive(bool value) => _activeSelf = value;

		/// <summary>Host side: a component added to a scene object outside a scene build wakes at once.</summary>
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		internal Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			c.name = name;
			_components.Add(c);
			if (_scene != null && c is MonoBehaviour b)
			{
				Engine._behaviours.Add(b);
				if (SceneManager._building == null)
					Engine.Wake(b);
			}
			return c;
		}

		public T GetComponent<T>() => _components.Where(c => !c._destroyed).OfType<T>().FirstOrDefault();

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);

		public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (var b in _components.OfType<MonoBehaviour>().Where(c => !c._destroyed).ToArray())
				received |= Engine.Send(b, methodName, value);
			// A RequireReceiver message that nothing handles throws here, while Unity only logs an
			// error and goes on.
			if (!received && options == SendMessageOptions.RequireReceiver)
				throw new MissingMethodException($"SendMessage {methodName} has no receiver on {name}");
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public T GetComponent<T>() => gameObject.GetComponent<T>();

		public T GetComponentInParent<T>()
		{
			// Walks up without checking whether objects are active, while Unity's
			// GetComponentInParent<T>() skips inactive objects unless told to include them.
			for (var t = transform; t != null; t = t.parent)
			{
				var c = t.GetComponent<T>();
				if (c != null)
					return c;
			}
			return default;
		}

		public void SendMessage(string methodName, SendMessageOptions options) =>
			gameObject.SendMessage(methodName, null, options);
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		internal bool _awoken;
		internal bool _started;

		public bool enabled
		{
			get => _enabled;
			set
			{
				if (_enabled == value)
					return;
				_enabled = value;
				if (_awoken && gameObject.activeInHierarchy && this is MonoBehaviour b)
					Engine.Send(b, value ? "OnEnable" : "OnDisable", null);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(System.Collections.IEnumerator routine)
		{
			var co = new Coroutine { _owner = this, _routine = routine };
			Engine.Step(co);
			return co;
		}
	}

	public class Transform : Component
	{
		private Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent => _parent;

		/// <summary>The world position, through the parent chain's position, rotation about z and scale.</summary>
		public Vector3 position
		{
			get => _parent == null ? localPosition : _parent.ToWorld(localPosition);
			set => localPosition = _parent == null ? value : _parent.ToLocal(value);
		}

		private Vector3 ToWorld(Vector3 p)
		{
			var s = localRotation * new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z) + localPosition;
			return _parent == null ? s : _parent.ToWorld(s);
		}

		private Vector3 ToLocal(Vector3 world)
		{
			var p = Quaternion.Inverse(localRotation) * ((_parent == null ? world : _parent.ToLocal(world)) - localPosition);
			return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
		}

		/// <summary>Keeps the world position.</summary>
		public void SetParent(Transform newParent)
		{
			var world = position;
			_parent?._children.Remove(this);
			_parent = newParent;
			newParent?._children.Add(this);
			position = world;
		}

		/// <summary>For Instantiate: attaches without moving the local values.</summary>
		internal void Attach(Transform newParent)
		{
			_parent = newParent;
			newParent?._children.Add(this);
		}

		/// <summary>
		/// A root transform always gives 0 here, whereas Unity gives its index among its scene's
		/// root objects.
		/// </summary>
		public int GetSiblingIndex() => _parent == null ? 0 : _parent._children.IndexOf(this);

		public void SetSiblingIndex(int index)
		{
			if (_parent == null)
				return;
			_parent._children.Remove(this);
			_parent._children.Insert(Math.Min(index, _parent._children.Count), this);
		}

		internal IEnumerable<Transform> Hierarchy() =>
			new[] { this }.Concat(_children.ToArray().SelectMany(c => c.Hierarchy()));
	}

	public class Coroutine
	{
		internal MonoBehaviour _owner;
		internal System.Collections.IEnumerator _routine;
		internal object _waitingFor;
		internal int _yieldedAt;
	}

	public sealed class WaitForEndOfFrame { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute
	{
		public string fileName { get; set; }
		public string menuName { get; set; }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }

	public class ScriptableObject : Object
	{
		/// <summary>Host side: a new asset.</summary>
		public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
	}
}
