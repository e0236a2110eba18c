// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, RectTransform) with Unity's null semantics and lifecycle. The loop itself is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_bDestroyed;
		private string m_strName = "";

		public virtual string name { get { return m_strName; } set { m_strName = value; } }

		// A destroyed object equals null, as in Unity
		public static bool operator ==(Object a, Object b)
		{
			bool bNullA = (object)a == null || a.m_bDestroyed;
			bool bNullB = (object)b == null || b.m_bDestroyed;
			return bNullA || bNullB ? bNullA == bNullB : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return o != null; }

		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && this == null; }

		public override int GetHashCode() { return base.GetHashCode(); }

		// Prefabs are blank placeholders (Resources): the copy is a new placeholder in the active scene
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
		{
			GameObject go = new GameObject(original.name + "(Clone)", null, Engine.ActiveScene()) { m_bAuto = true };
			go.transform.localPosition = position;
			return go;
		}

		// Deferred to the end of the frame
		public static void Destroy(GameObject obj)
		{
			Engine.s_Destroy.Add(obj);
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> m_Comps = new List<Component>();
		internal bool m_bActive = true;
		internal bool m_bAuto;		// made by the stand-in: GetComponent adds what is asked for
		internal Engine.Scene m_Scene;	// set on roots; null for prefabs

		public GameObject(string name) : this(name, null, Engine.ActiveScene()) { }

		internal GameObject(string name, Transform parent, Engine.Scene scene)
		{
			this.name = name;
			RectTransform t = new RectTransform();
			t.m_Go = this;
			m_Comps.Add(t);
			if (parent != null)
			{
				t.m_Parent = parent;
				parent.m_Children.Add(t);
			}
			else if (scene != null)
			{
				m_Scene = scene;
				scene.m_Roots.Add(this);
			}
		}

		public Transform transform { get { return (Transform)m_Comps[0]; } }

		public bool activeSelf { get { return m_bActive; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; ; t = t.m_Parent)
				{
					if (!t.m_Go.m_bActive || t.m_Go.m_bDestroyed) return false;
					if (t.m_Parent == null) return t.m_Go.m_Scene != null;
				}
			}
		}

		public void SetActive(bool value)
		{
			if (m_bActive == value) return;
			m_bActive = value;
			if (!value) Engine.KillRoutines();
			else if (activeInHierarchy) Engine.AwakeTree(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.m_Go = this;
			m_Comps.Add(c);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null) Engine.s_Behaviours.Add(b);
			if (m_bAuto) Engine.Fill(c, this, "");
			if (b != null && Engine.s_Building == null && activeInHierarchy) Engine.Awake(b);
			return c;
		}

		internal Component Get(Type type)
		{
			return m_Comps.Find(type.IsInstanceOfType);
		}

		// On an object the stand-in made, a missing component is added (scene content stands in for the art)
		internal Component GetOrAdd(Type type)
		{
			Component c = Get(type);
			// a script asked for on a part of a prefab is the one on the prefab above it
			for (Transform t = transform.m_Parent; c == null && m_bAuto && !Engine.IsEngine(type) && t != null; t = t.m_Parent) c = t.m_Go.Get(type);
			if (c == null && m_bAuto && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) c = AddComponent(type);
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetOrAdd(typeof(T));
		}

		// Self first, depth first, active objects only
		public T GetComponentInChildren<T>()
		{
			T[] a = GetComponentsInChildren<T>();
			return a.Length > 0 ? a[0] : (T)(object)GetOrAdd(typeof(T));
		}

		public T[] GetComponents<T>()
		{
			return m_Comps.OfType<T>().ToArray();
		}

		// Self first, depth first, active objects only
		public T[] GetComponentsInChildren<T>()
		{
			List<T> list = new List<T>();
			if (!activeInHierarchy) return list.ToArray();
			list.AddRange(GetComponents<T>());
			foreach (Transform t in transform.m_Children.ToArray()) list.AddRange(t.m_Go.GetComponentsInChildren<T>());
			return list.ToArray();
		}

		// Active objects of every loaded scene, by exact name
		public static GameObject Find(string name)
		{
			foreach (GameObject root in Engine.RootObjects)
			{
				foreach (Transform t in root.GetComponentsInChildren<Transform>())
				{
					if (t.m_Go.name == name) return t.m_Go;
				}
			}
			return null;
		}

		// Calls the method of that name (the most derived declaration, private ones included) on every script
		public void SendMessage(string methodName, object value = null)
		{
			foreach (Component c in m_Comps.ToArray())
			{
				if (c is MonoBehaviour) Engine.Send(c, methodName, value);
			}
		}
	}

	public class Component : Object
	{
		internal GameObject m_Go;

		public GameObject gameObject { get { return m_Go; } }

		public Transform transform { get { return m_Go.transform; } }

		public override string name { get { return m_Go.name; } set { m_Go.name = value; } }

		public T GetComponent<T>() { return m_Go.GetComponent<T>(); }

		public T GetComponentInChildren<T>() { return m_Go.GetComponentInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_bAwake;
		internal bool m_bStarted;

		// Runs the body up to its first yield now; the rest is resumed by the frame loop
		public void StartCoroutine(IEnumerator routine)
		{
			Engine.StartRoutine(this, routine);
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform>();

		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);
		public Vector3 localEulerAngles;

		public Transform parent { get { return m_Parent; } }

		public int childCount { get { return m_Children.Count; } }

		// Direct children by name, inactive ones included
		public Transform Find(string n)
		{
			return m_Children.Find(t => t.m_Go.name == n);
		}

		// Local values are kept; the object becomes the last child
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Detach();
			m_Parent = p;
			m_Go.m_Scene = null;
			p.m_Children.Add(this);
			Engine.AwakeTree(m_Go);
		}

		internal void Detach()
		{
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			else if (m_Go.m_Scene != null) m_Go.m_Scene.m_Roots.Remove(m_Go);
		}

		public void SetAsLastSibling()
		{
			if (m_Parent == null) return;
			m_Parent.m_Children.Remove(this);
			m_Parent.m_Children.Add(this);
		}

		// Direct children in sibling order
		public IEnumerator GetEnumerator()
		{
			return m_Children.ToArray().GetEnumerator();
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		public Vector2 offsetMin;
		public Vector2 offsetMax;
	}
}
