// Stand-in for the Unity engine: GameObject, Component, Behaviour, MonoBehaviour and Transform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool inScene;
		bool _activeSelf;
		Transform _transform;

		/// <summary>
		/// Any string is accepted here and CompareTag just compares strings. Unity throws when a
		/// tag is not defined in the project.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// No range check in this stub. Unity rejects layers outside 0 to 31.
		/// </summary>
		public int layer;

		public GameObject(string name) : this(name, true, true) { }

		internal GameObject(string name, bool inScene, bool active)
		{
			this.name = name;
			this.inScene = inScene;
			_activeSelf = active;
			_transform = (Transform)CreateComponent(typeof(Transform));
			if (inScene) Host.objects.Add(this);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy
		{
			get { return _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			List<GameObject> before = new List<GameObject>();
			Collect(before, true);
			_activeSelf = value;
			if (!inScene) return;
			foreach (GameObject go in before)
			{
				if (value) Host.Activate(go);
				else Host.Deactivate(go);
			}
		}

		// This object and its descendants whose activeInHierarchy is what SetActive will flip.
		void Collect(List<GameObject> list, bool root)
		{
			if (!root && !_activeSelf) return;
			list.Add(this);
			foreach (Transform child in _transform.children) child.gameObject.Collect(list, false);
		}

		public bool CompareTag(string tag) { return this.tag == tag; }

		internal Component CreateComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			return c;
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(required.m_Type0) == null) AddComponent(required.m_Type0);
			}
			Component c = CreateComponent(type);
			if (inScene && activeInHierarchy) Host.Awaken(c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		/// <summary>
		/// Only the active-only form exists here. Unity also has an overload that takes
		/// includeInactive.
		/// </summary>
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			AddComponentsInChildren(found);
			return found.ToArray();
		}

		void AddComponentsInChildren<T>(List<T> found) where T : Component
		{
			if (!activeInHierarchy) return;
			foreach (Component c in components)
			{
				T t = c as T;
				if (t != null && !c.destroyed) found.Add(t);
			}
			foreach (Transform child in _transform.children) child.gameObject.AddComponentsInChildren(found);
		}

		/// <summary>
		/// Compares the whole name only. Unity also reads a name containing '/' as a path through
		/// the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Host.objects)
			{
				if (!go.destroyed && go.activeInHierarchy && go.name == name) return go;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject go in Host.objects)
			{
				if (!go.destroyed && go.activeInHierarchy && go.tag == tag) return go;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Host.objects.FindAll(go => !go.destroyed && go.activeInHierarchy && go.tag == tag).ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken;
		internal bool started;
		internal bool enableCalled;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }

		public override string name
		{
			get { return go.name; }
			set { go.name = value; }
		}

		public string tag
		{
			get { return go.tag; }
			set { go.tag = value; }
		}

		public Rigidbody rigidbody { get { return go.rigidbody; } }
		public Collider collider { get { return go.collider; } }
		public AudioSource audio { get { return go.audio; } }
		public Animation animation { get { return go.animation; } }
		public Renderer renderer { get { return go.renderer; } }

		public bool CompareTag(string tag) { return go.tag == tag; }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return go.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (awoken && go.inScene && go.activeInHierarchy)
				{
					if (value) Host.Enable(this);
					else Host.Disable(this);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Host.invokes.Add(new Host.Invocation { target = this, method = methodName, time = Time.time + time, rate = repeatRate });
		}

		public void CancelInvoke(string methodName)
		{
			Host.invokes.RemoveAll(i => i.target == this && i.method == methodName);
		}

		public static void print(object message) { Debug.Log(message); }
	}

	public enum Space
	{
		Self
	}

	public sealed class Transform : Component
	{
		Vector3 _localPosition;
		Quaternion _localRotation = Quaternion.identity;
		Vector3 _localScale = Vector3.one;
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
		public int childCount { get { return children.Count; } }

		/// <summary>
		/// Setting the parent keeps the world position, rotation and scale.
		/// </summary>
		public Transform parent
		{
			get { return _parent; }
			set
			{
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				SetParentLocal(value);
				position = p;
				rotation = r;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				_localScale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
			}
		}

		internal void SetParentLocal(Transform value)
		{
			if (_parent != null) _parent.children.Remove(this);
			_parent = value;
			if (value != null) value.children.Add(this);
			if (value != null && go.inScene != value.go.inScene) Host.MoveIntoScene(go, value.go.inScene);
		}

		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
		}

		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		internal Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
		}

		public void Rotate(Vector3 eulerAngles)
		{
			_localRotation = _localRotation * Quaternion.Euler(eulerAngles);
		}

		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

		/// <summary>Along the transform's own axes.</summary>
		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			position = position + rotation * translation;
		}
	}
}
