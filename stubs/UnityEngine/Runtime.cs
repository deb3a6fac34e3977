// Plain stand-in for the Unity engine: the player loop, Instantiate, raycasts, the mouse and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine {
	public static class Runtime {
		class Coroutine {
			public MonoBehaviour owner;
			public IEnumerator routine;
			public int frame;
			public float wakeAt;
		}

		internal static List<Transform> roots = new List<Transform>();
		internal static List<Object> destroyQueue = new List<Object>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		internal static float time;
		internal static bool mouseUp;
		static bool clicked;
		static int frame;
		internal static int scene;
		internal static int sceneToLoad = -1;

		// One builder per build index.
		public static List<Action> scenes = new List<Action>();

		public static bool Busy => coroutines.Count > 0 || sceneToLoad >= 0;

		// Active objects in hierarchy order (of the scene, or below root), with their depth.
		public static IEnumerable<(GameObject, int)> Walk(Transform root = null) {
			var list = new List<(GameObject, int)>();
			void Visit(Transform t, int depth) {
				if (!t.go.active) return;
				list.Add((t.go, depth));
				foreach (Transform c in t.children) Visit(c, depth + 1);
			}
			foreach (Transform r in root is null ? roots.ToArray() : new[] { root }) Visit(r, 0);
			return list;
		}

		static List<MonoBehaviour> Behaviours(Transform root = null) {
			return Walk(root).SelectMany(w => w.Item1.components.OfType<MonoBehaviour>()).ToList();
		}

		internal static object Call(object target, string method) {
			MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, Type.EmptyTypes);
			if (m == null) return null;
			try {
				return m.Invoke(target, null);
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException);
				return null;
			}
		}

		static void Safe(Action a) {
			try {
				a();
			} catch (Exception e) {
				Debug.LogError(e);
			}
		}

		// OnEnable for the whole subtree once all of it is active.
		internal static void Enabled(GameObject g, bool wasActive) {
			if (wasActive || !g.activeInHierarchy) return;
			foreach (var b in Behaviours(g.transform)) Call(b, "OnEnable");
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			var c = new Coroutine { owner = owner, routine = routine, frame = frame };
			coroutines.Add(c);
			Resume(c);
		}

		static void Resume(Coroutine c) {
			bool more = false;
			Safe(() => more = c.routine.MoveNext());
			if (!more) {
				coroutines.Remove(c);
			} else {
				c.wakeAt = c.routine.Current is WaitForSeconds w ? time + w.seconds : 0;
			}
		}

		public static void Frame() {
			frame++;
			time += Time.deltaTime;
			mouseUp = clicked;
			clicked = false;
			foreach (var b in Behaviours()) {
				if (!b.started && !b.destroyed && b.gameObject.activeInHierarchy) {
					b.started = true;
					// Start is only invoked, so a Start written as a coroutine never runs its body
					// here, while Unity runs it as a coroutine.
					Call(b, "Start");
				}
			}
			foreach (var b in Behaviours()) {
				if (b.started && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "Update");
			}
			foreach (var c in coroutines.ToArray()) {
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) {
					coroutines.Remove(c);
				} else if (c.frame < frame && time >= c.wakeAt) {
					Resume(c);
				}
			}
			foreach (var (g, depth) in Walk()) {
				g.GetComponent<Animator>()?.Step();
			}
			Layout();
			foreach (Object o in destroyQueue.ToArray()) {
				if (o is GameObject g) {
					g.transform.Siblings().Remove(g.transform);
					Kill(g.transform);
				} else if (o is Component c) {
					c.go.components.Remove(c);
					c.destroyed = true;
				}
			}
			destroyQueue.Clear();
			mouseUp = false;
			if (sceneToLoad >= 0) {
				Load(sceneToLoad);
			}
		}

		/// <summary>
		/// Destroyed objects get no OnDisable or OnDestroy call here, unlike Unity.
		/// </summary>
		static void Kill(Transform t) {
			t.go.destroyed = true;
			foreach (var c in t.go.components) c.destroyed = true;
			foreach (var c in t.children) Kill(c);
		}

		// Destroys every scene root and builds the scene.
		public static void Load(int index) {
			foreach (Transform r in roots) Kill(r);
			roots.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			sceneToLoad = -1;
			scene = index;
			scenes[index]();
		}

		internal static void Layout() {
			foreach (var (g, depth) in Walk()) {
				g.GetComponent<HorizontalLayoutGroup>()?.Layout();
			}
		}

		internal static GameObject Copy(GameObject original) {
			var map = new Dictionary<Object, Object>();
			GameObject copy = Clone(original, map);
			foreach (var pair in map) {
				if (pair.Key is Component) CopyMembers(pair.Key, pair.Value, map);
			}
			copy.transform.localPosition = original.transform.position;
			copy.active = original.active;
			// Copies get OnEnable but no Awake, unlike Unity's Instantiate, which calls Awake on
			// active copied scripts.
			Enabled(copy, false);
			return copy;
		}

		static GameObject Clone(GameObject original, Dictionary<Object, Object> map) {
			var g = new GameObject(original.name);
			g.active = false;
			map[original] = g;
			map[original.transform] = g.transform;
			foreach (Component c in original.components.Skip(1)) {
				var n = (Component)Activator.CreateInstance(c.GetType());
				g.Add(n);
				map[c] = n;
			}
			var t = (RectTransform)g.transform;
			t.localPosition = original.transform.localPosition;
			t.localScale = original.transform.localScale;
			t.sizeDelta = ((RectTransform)original.transform).sizeDelta;
			foreach (Transform child in original.transform.children) {
				GameObject c = Clone(child.go, map);
				c.active = child.go.active;
				c.transform.Attach(t);
			}
			return g;
		}

		// Public fields (and the engine's own properties): arrays and lists as new copies, references into
		// the copy pointed at the copy; delegates, dictionaries and [NonSerialized] fields are not copied.
		static void CopyMembers(object from, object to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType) {
				const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
				foreach (FieldInfo f in t.GetFields(flags)) {
					object v = f.GetValue(from);
					if (!f.IsDefined(typeof(NonSerializedAttribute)) && !(v is Delegate) && !(v is IDictionary)) f.SetValue(to, CopyValue(v, map));
				}
				if (t.Namespace?.StartsWith("UnityEngine") == true) {
					foreach (PropertyInfo p in t.GetProperties(flags)) {
						if (p.CanWrite) p.SetValue(to, p.GetValue(from));
					}
				}
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map) {
			switch (v) {
				case Object o:
					return map.TryGetValue(o, out Object m) ? m : o;
				case Array a:
					return a.Clone();
				case IList l:
					return Activator.CreateInstance(v.GetType(), l);
				case Button.ButtonClickedEvent e:
					var copy = new Button.ButtonClickedEvent();
					foreach (Action call in e.calls) {
						copy.AddListener(call.Target is Object t && map.TryGetValue(t, out Object n) ? (Action)Delegate.CreateDelegate(typeof(Action), n, call.Method) : call);
					}
					return copy;
				default:
					return v;
			}
		}

		// Objects under a Canvas with a Text or Image holding the point, topmost first,
		// leaving out those under a CanvasGroup that blocks no raycasts.
		internal static List<GameObject> Hits(Vector2 p) {
			var hits = new List<GameObject>();
			foreach (var (g, depth) in Walk()) {
				if ((g.GetComponent<Text>() != null || g.GetComponent<Image>() != null) && CanvasOf(g) != null
					&& ((RectTransform)g.transform).Holds(p) && !Blocked(g.transform)) hits.Insert(0, g);
			}
			return hits;
		}

		static bool Blocked(Transform t) {
			for (; t != null; t = t.parent) {
				if (t.GetComponent<CanvasGroup>() is CanvasGroup c && !c.blocksRaycasts) return true;
			}
			return false;
		}

		public static Canvas CanvasOf(GameObject g) {
			for (Transform t = g.transform; t != null; t = t.parent) {
				if (t.GetComponent<Canvas>() is Canvas c) return c;
			}
			return null;
		}

		// Mouse up for the next frame, and the Button on the first hit or its nearest ancestor.
		public static void Click(Vector2 p) {
			Input.mousePosition = p;
			clicked = true;
			var hits = Hits(p);
			for (Transform t = hits.Count > 0 ? hits[0].transform : null; t != null; t = t.parent) {
				// The Button fires whatever CanvasGroup.interactable says above it, while Unity
				// ignores clicks on a Button inside a non-interactable CanvasGroup.
				if (t.GetComponent<Button>() is Button b) {
					Safe(b.onClick.Invoke);
					return;
				}
			}
		}

		// Begin on the nearest drag handler above the first hit, then drag and end at the end point.
		public static void Drag(Vector2 from, Vector2 to) {
			Input.mousePosition = from;
			var hits = Hits(from);
			var data = new PointerEventData(EventSystem.current) { position = from };
			for (Transform t = hits.Count > 0 ? hits[0].transform : null; t != null; t = t.parent) {
				if (t.GetComponent<IBeginDragHandler>() is IBeginDragHandler h) {
					Safe(() => h.OnBeginDrag(data));
					Input.mousePosition = to;
					data.position = to;
					// Sends a single OnDrag at the end point, where Unity sends one for each
					// pointer move during the drag.
					if (h is IDragHandler d) Safe(() => d.OnDrag(data));
					if (h is IEndDragHandler e) Safe(() => e.OnEndDrag(data));
					return;
				}
			}
		}
	}
}
