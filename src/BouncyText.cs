/*
 * Bobs the object up and down ten units around its starting position.
 */
using UnityEngine;

public class BouncyText : MonoBehaviour {
	private Vector3 orig;

	void Start() {
		orig = transform.position;
	}

	void Update() {
		transform.position = orig + new Vector3(0, Mathf.Sin(Time.realtimeSinceStartup) * 10, 0);
	}
}
