/*
 * Holds a radius value set in the Inspector and has no logic of its own.
 */
using UnityEngine;

public class PowerButtonArea : MonoBehaviour 
{
	public float radius;
}
