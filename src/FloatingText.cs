/*
 * Drifts a UI element upward at 80 units per second for 1.5 seconds, fading it over the last
 * second, then destroys it.
 */
using UnityEngine;
using UnityEngine.UI;

public class FloatingText : MonoBehaviour {

	private Vector2 velocity = new Vector2(0, 80);
	private float lifeSpan = 1.5f;
	private float fadeStart = 1f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		lifeSpan -= Time.deltaTime;

		GetComponent<RectTransform>().anchoredPosition += velocity * Time.deltaTime;

		if(lifeSpan < fadeStart) {
			// Lerp(0, 1, t) is t clamped, so alpha equals lifeSpan, e.g. 0.5 seconds left gives
			// 0.5.
			GetComponent<CanvasGroup>().alpha = Mathf.Lerp(0, 1, lifeSpan/fadeStart);
		}

		if(lifeSpan <= 0) {
			Destroy(gameObject);
		}
	}
}
