// Plain stand-in for the Unity engine: objects, components, the hierarchy and behaviours.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		public virtual string name { get; set; }

		// As in Unity, a destroyed object equals null.
		public static bool operator ==(Object a, Object b) {
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public override bool Equals(object o) {
			return ReferenceEquals(this, o);
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		public static GameObject Instantiate(GameObject original) {
			return Runtime.Copy(original);
		}

		public static void Destroy(Object o) {
			Runtime.destroyQueue.Add(o);
		}

		public static T FindObjectOfType<T>() where T : Component {
			foreach (var (g, depth) in Runtime.Walk()) {
				T t = g.GetComponent<T>();
				if (t != null) return t;
			}
			return null;
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool active = true;

		public GameObject(string name = "GameObject") {
			this.name = name;
			// Every object gets a RectTransform in this stub, while Unity's new GameObject gets a
			// plain Transform.
			Add(new RectTransform());
			Runtime.roots.Add(transform);
		}

		public GameObject gameObject => this;
		public Transform transform => (Transform)components[0];
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

		public static GameObject Find(string name) {
			foreach (var (g, depth) in Runtime.Walk()) {
				if (g.name == name) return g;
			}
			return null;
		}

		public void SetActive(bool value) {
			bool was = activeInHierarchy;
			// Deactivating calls no OnDisable in this stub, unlike Unity.
			active = value;
			Runtime.Enabled(this, was);
		}

		public T GetComponent<T>() {
			foreach (var c in components) {
				if (c is T t) return t;
			}
			return default;
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			Add(c);
			// Only OnEnable runs here; Unity would call Awake before it.
			if (activeInHierarchy) Runtime.Call(c, "OnEnable");
			return c;
		}

		internal void Add(Component c) {
			c.go = this;
			components.Add(c);
		}
	}

	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;

		public override string name {
			get => go.name;
			set => go.name = value;
		}

		public T GetComponent<T>() {
			return go.GetComponent<T>();
		}

		// The object itself, then its active descendants.
		public T GetComponentInChildren<T>() {
			// Unlike Unity, which only returns components found on active objects, this returns
			// the object's own component even when it is inactive.
			T t = go.GetComponent<T>();
			if (t != null) return t;
			foreach (var c in transform.children) {
				if (c.go.active && (t = c.GetComponentInChildren<T>()) != null) return t;
			}
			return default;
		}
	}

	public class MonoBehaviour : Component {
		internal bool started;

		public void StartCoroutine(string methodName) {
			Runtime.StartCoroutine(this, (System.Collections.IEnumerator)Runtime.Call(this, methodName));
		}
	}

	public class Transform : Component {
		internal List<Transform> children = new List<Transform>();
		Transform parentTransform;
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 eulerAngles;

		// Scale and rotation are left out of the world position.
		public Vector3 position {
			get => parentTransform is null ? localPosition : parentTransform.position + localPosition;
			set => localPosition = parentTransform is null ? value : value - parentTransform.position;
		}

		public Transform parent {
			get => parentTransform;
			set => SetParent(value);
		}

		public int childCount => children.Count;

		public Transform GetChild(int i) {
			return children[i];
		}

		public int GetSiblingIndex() {
			return Siblings().IndexOf(this);
		}

		public void SetSiblingIndex(int i) {
			Siblings().Remove(this);
			Siblings().Insert(i, this);
		}

		internal List<Transform> Siblings() {
			return parentTransform is null ? Runtime.roots : parentTransform.children;
		}

		// Keeps the world position; null makes the object a scene root.
		public void SetParent(Transform p) {
			bool was = go.activeInHierarchy;
			Vector3 world = position;
			Attach(p);
			position = world;
			Runtime.Enabled(go, was);
		}

		internal void Attach(Transform p) {
			Siblings().Remove(this);
			parentTransform = p;
			Siblings().Add(this);
		}

		// A name or an "A/B" path; inactive children count.
		public Transform Find(string path) {
			Transform t = this;
			foreach (string n in path.Split('/')) {
				t = t.children.Find(c => c.name == n);
				if (t is null) return null;
			}
			return t;
		}

		public void Rotate(Vector3 angles) {
			eulerAngles += angles;
		}
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta;

		public Vector2 anchoredPosition {
			get => localPosition;
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}

		public bool Holds(Vector2 p) {
			Vector3 c = position;
			return Math.Abs(p.x - c.x) <= sizeDelta.x / 2 && Math.Abs(p.y - c.y) <= sizeDelta.y / 2;
		}
	}

	public class ExecuteInEditMode : Attribute {
	}
}
