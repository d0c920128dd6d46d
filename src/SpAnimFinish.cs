/*
 * Destroys its own object once the first child sprite animation finishes. Without such an
 * animation, it stays.
 */
using UnityEngine;

public class SpAnimFinish : MonoBehaviour
{
	UISpriteAnimation spAnim;

	void Awake()
	{
		spAnim = GetComponentInChildren<UISpriteAnimation>();
		if(spAnim != null)
		spAnim.SetOnFinished( delegate() { Destroy(this.gameObject);} );
	}
}
