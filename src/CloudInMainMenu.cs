/*
 * Scrolls two cloud layers to the left. When the front layer passes x = -1268, the back layer is
 * moved right by 5072 units and the two swap roles.
 */
using UnityEngine;

public class CloudInMainMenu : MonoBehaviour
{
	const float minX = -1268f;
	public Transform front;
	public Transform back;
	public float speed = 10f;

	Vector3 dir = Vector3.left;

	void Update()
	{
		if(front.localPosition.x < minX)
		{
			back.localPosition -= new Vector3(-5072,0,0);
			Transform tmp = front;
			front = back;
			back = tmp;
		}

		front.localPosition += dir * speed * Time.deltaTime;
		back.localPosition += dir * speed * Time.deltaTime;
	}
}
