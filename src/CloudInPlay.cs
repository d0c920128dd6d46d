/*
 * Scrolls two cloud layers to the right. When the front layer passes x = 0, the other layer is
 * placed at x = -2500 and becomes the front, and the old front is reset to x = 0.
 */
using UnityEngine;

public class CloudInPlay : MonoBehaviour
{
	const float maxX = 1250f;
	public Transform front;
	public Transform back;
	public float speed = 10f;
	
	Vector3 dir = Vector3.right;
	
	void Update()
	{
		if(front.localPosition.x > 0)
		{
			back.localPosition = new Vector3(-2500f, 0f, 0f);
			Transform tmp = front;
			front = back;
			back = tmp;
			back.localPosition = Vector3.zero;
		}
		
		front.localPosition += dir * speed * Time.deltaTime;
		back.localPosition += dir * speed * Time.deltaTime;
	}
}
