using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays a role's room-battle animations on its SkeletonAnimation. PlayAttack plays "attack" and
/// PlaySkill(i) plays all[i].animName; when that animation completes, the role goes back to
/// "idle" (if the skeleton has one) and onAttackFinished / onSkillFinished is called. Spine events
/// met on the way ("combo", "fxSound") reach the handlers given to AddEvent.
/// </summary>
public class RoleAnimInRoom : MonoBehaviour
{
    public SkeletonAnimation skeletonAnim;

    public bool moveForward;

    public List<SkillAnim> all = new List<SkillAnim>();

    public EventDelegate.Callback onAttackFinished;

    public EventDelegate.Callback onSkillFinished;

    // The state the Complete handler is on (SkeletonAnimation.Reset makes a new one), and the
    // callback waiting for the animation that is playing.
    private Spine.AnimationState hooked;
    private bool playing;
    private EventDelegate.Callback pending;

    public void AddEvent(Spine.AnimationState.EventDelegate handler)
    {
        skeletonAnim.state.Event += handler;
    }

    public void RemoveEvent(Spine.AnimationState.EventDelegate handler)
    {
        skeletonAnim.state.Event -= handler;
    }

    public void PlayAttack()
    {
        Play("attack", onAttackFinished);
    }

    public void PlaySkill(int index)
    {
        Play(all[index].animName, onSkillFinished);
    }

    private void Play(string animName, EventDelegate.Callback finished)
    {
        if (skeletonAnim == null || skeletonAnim.state == null || !HasAnimation(animName))
        {
            // Nothing to play: finish at once so the battle goes on.
            Debug.LogWarning("RoleAnimInRoom: cannot play [" + animName + "] on " + name);
            if (finished != null)
            {
                finished();
            }
            return;
        }

        if (hooked != skeletonAnim.state)
        {
            if (hooked != null)
            {
                hooked.Complete -= OnComplete;
            }
            hooked = skeletonAnim.state;
            hooked.Complete += OnComplete;
        }

        playing = true;
        pending = finished;
        skeletonAnim.state.SetAnimation(0, animName, false);
    }

    private void OnComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        if (trackIndex != 0 || !playing)
        {
            return;
        }
        EventDelegate.Callback finished = pending;
        playing = false;
        pending = null;
        if (HasAnimation("idle"))
        {
            state.SetAnimation(0, "idle", true);
        }
        if (finished != null)
        {
            finished();
        }
    }

    private bool HasAnimation(string animName)
    {
        List<Spine.Animation> anims = skeletonAnim.animations;
        if (anims == null)
        {
            return false;
        }
        for (int i = 0, imax = anims.Count; i < imax; i++)
        {
            if (anims[i] != null && anims[i].Name == animName)
            {
                return true;
            }
        }
        return false;
    }
}
