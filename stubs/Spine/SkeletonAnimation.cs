// Stand-in for Spine's Unity component (draws and animates a skeleton, not available here): it holds
// the animations the prefab builder sets and plays them through a Spine.AnimationState each frame.
// Adding it adds a Renderer too (the materials battle flashes swap shaders on).
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class SkeletonAnimation : MonoBehaviour
{
	public string initialSkinName;
	public List<Spine.Animation> animations = new List<Spine.Animation>();
	public Spine.AnimationState state;

	void Awake()
	{
		Reset();
	}

	// Rebuilds the state (handlers added to the old state are dropped, as a fresh skeleton would).
	public virtual void Reset()
	{
		state = new Spine.AnimationState(animations);
	}

	void Update()
	{
		if (state != null) state.Update(Time.deltaTime);
	}
}
