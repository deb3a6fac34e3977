// Plain stand-in for the Unity engine: the built-in components src/ uses, its UI, events and scenes.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class CanvasGroup : Component {
		float value = 1;
		public bool blocksRaycasts = true;
		public bool interactable = true;

		public float alpha {
			get => value;
			set => this.value = Mathf.Clamp01(value);
		}
	}

	public class Canvas : Component {
		public static void ForceUpdateCanvases() {
			Runtime.Layout();
		}
	}

	public struct AnimatorStateInfo {
		internal string name, tag;

		public bool IsName(string n) => name == n || name.EndsWith("." + n);
		public bool IsTag(string t) => tag == t;
	}

	// A plain state machine: the scene gives each state its parameter, full name, tag and seconds (0 = stays).
	public class Animator : Component {
		public class State {
			public string parameter, name, tag;
			public float seconds;
		}

		public List<State> states = new List<State>();
		Dictionary<string, bool> values = new Dictionary<string, bool>();
		List<string> triggers = new List<string>();
		State current;
		float elapsed;

		public void AddState(string parameter, string name, string tag, float seconds) {
			states.Add(new State { parameter = parameter, name = name, tag = tag, seconds = seconds });
		}

		public void SetBool(string p, bool v) {
			values[p] = v;
		}

		public bool GetBool(string p) {
			return values.TryGetValue(p, out bool v) && v;
		}

		public void SetTrigger(string p) {
			values[p] = true;
			triggers.Add(p);
		}

		/// <summary>
		/// The layer argument is ignored in this stub, while Unity reports the state of the given
		/// layer.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) {
			return current == null ? new AnimatorStateInfo { name = "Base.Idle", tag = "" } : new AnimatorStateInfo { name = current.name, tag = current.tag };
		}

		internal void Step() {
			elapsed += Time.deltaTime;
			if (current != null && current.seconds > 0 && elapsed >= current.seconds) current = null;
			foreach (State s in states) {
				if (GetBool(s.parameter) && (triggers.Contains(s.parameter) || current == null)) {
					if (triggers.Remove(s.parameter)) values[s.parameter] = false;
					current = s;
					elapsed = 0;
					return;
				}
			}
		}
	}
}

namespace UnityEngine.UI {
	public enum CanvasUpdate {
		Prelayout
	}

	public class Text : MonoBehaviour {
		public string text = "";
		public Color color;
	}

	public class Image : MonoBehaviour {
		public Color color;
	}

	public class Button : MonoBehaviour {
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public class ButtonClickedEvent {
			internal List<Action> calls = new List<Action>();

			public void AddListener(Action call) {
				calls.Add(call);
			}

			public void Invoke() {
				foreach (Action call in calls.ToArray()) call();
			}
		}
	}

	public class RectOffset {
		public int left, right;
	}

	// Lays its active children out left to right from padding.left, each by its width plus spacing.
	public class HorizontalLayoutGroup : MonoBehaviour {
		public float spacing;
		public RectOffset padding = new RectOffset();

		internal void Layout() {
			float x = -((RectTransform)transform).sizeDelta.x / 2 + padding.left;
			foreach (Transform c in transform.children) {
				if (!c.go.active) continue;
				float w = ((RectTransform)c).sizeDelta.x;
				c.localPosition = new Vector3(x + w / 2, 0);
				x += w + spacing;
			}
		}
	}

	public class ScrollRect : MonoBehaviour {
		/// <summary>
		/// Empty in this stub, while Unity's ScrollRect updates its cached layout data at the
		/// Prelayout step.
		/// </summary>
		public void Rebuild(CanvasUpdate executing) {
		}
	}
}

namespace UnityEngine.EventSystems {
	public class EventSystem {
		public static EventSystem current { get; } = new EventSystem();

		public void RaycastAll(PointerEventData eventData, List<RaycastResult> results) {
			results.Clear();
			foreach (GameObject g in Runtime.Hits(eventData.position)) results.Add(new RaycastResult { gameObject = g });
		}
	}

	public class PointerEventData {
		public Vector2 position;

		/// <summary>
		/// The event system argument is ignored here; Unity's PointerEventData keeps it.
		/// </summary>
		public PointerEventData(EventSystem eventSystem) {
		}
	}

	public struct RaycastResult {
		public GameObject gameObject;
	}

	public interface IBeginDragHandler {
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IDragHandler {
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler {
		void OnEndDrag(PointerEventData eventData);
	}
}

namespace UnityEngine.SceneManagement {
	public struct Scene {
		public int buildIndex;
	}

	public static class SceneManager {
		public static Scene GetActiveScene() {
			return new Scene { buildIndex = Runtime.scene };
		}

		// Loads at the end of the frame.
		public static void LoadScene(int buildIndex) {
			Runtime.sceneToLoad = buildIndex;
		}
	}
}
