using UnityEngine;
using UnityEngine.UI;

public class TextSplosion : MonoBehaviour
{
	public Vector2 velocity = new Vector2(-10, 2);
	float rotSpeed = -360;

	// Start is called before the first frame update
	void Start()
	{
		// Spin direction follows horizontal travel: a card flung left turns the other way from one
		// flung right.
		if(velocity.x < 0)
		{
			rotSpeed = -rotSpeed;
		}
	}

	// Update is called once per frame
	void Update()
	{
		// Gravity of 100 units per second squared pulls the vertical speed down each frame.
		velocity += new Vector2(0, -100) * Time.deltaTime;
		this.GetComponent<RectTransform>().anchoredPosition += velocity * Time.deltaTime;
		this.GetComponent<RectTransform>().Rotate(new Vector3(0, 0, rotSpeed * Time.deltaTime));
		// Spin decays by 1% per frame, so the rate of slowing depends on frame rate.
		rotSpeed *= .99f;
	}
}
