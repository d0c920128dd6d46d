/*
 * Empty component listed under the NGUI/UI/Adaptive add-component menu.
 */
using UnityEngine;

[AddComponentMenu("NGUI/UI/Adaptive")]
public class UIAdaptive : MonoBehaviour {
}
