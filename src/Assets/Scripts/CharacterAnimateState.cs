/*
 * Times each animator state by the length of its clip, and once that time has passed it fires a
 * trigger chosen from the CharacterState component on the same object. OnStateEnter resets the
 * timer and looks up the clip length. OnStateUpdate adds up frame time and calls
 * AnimationTransition once per entry, guarded by _exit. In idle a random idle trigger is picked;
 * in kick the last kick trigger is set and the state is put back to idle.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterAnimateState : StateMachineBehaviour
{
    private readonly List<string> idles = new List<string> { "idle1", "idle2", "idle3" };
    /// <summary>
    /// Only the last entry is read, by AnimationTransition.
    /// </summary>
    private List<string> kicks = new List<string>
    {
        "medium_kick", "normal_kick", "strong_kick"
    };
    private float _time;
    private float _clipTime;
    private bool _exit;

    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _time = 0;

        // During a transition into this state the entering clip is reported as the next clip, so
        // that list is checked first, with the current clip as the fallback; only layer 0 is read.
        AnimatorClipInfo[] clipInfos = animator.GetNextAnimatorClipInfo(0);
        if(clipInfos.Length == 0)
        {
            clipInfos = animator.GetCurrentAnimatorClipInfo(0);
        }

        foreach(AnimatorClipInfo info in clipInfos)
        {
            // A clip matches only if its name hashes to the state's short name. If none matches,
            // _clipTime keeps the value from the previous entry.
            if(Animator.StringToHash(info.clip.name) == stateInfo.shortNameHash)
            {
                _clipTime = info.clip.length;
                break;
            }
        }

        _exit = false;
    }

    // OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _time += Time.deltaTime;

        // _exit makes the trigger fire once per entry, even though updates continue past the clip
        // length.
        if(_time >= _clipTime && !_exit)
        {
            _exit = true;
            AnimationTransition(animator, stateInfo);
        }
    }

    void AnimationTransition(Animator animator, AnimatorStateInfo stateInfo)
    {
        CharacterState cs = animator.GetComponent<CharacterState>();
        // This default is used for any state other than idle and kick.
        string animateTrigger = "idle1";
        switch(cs.state)
        {
            case CharacterState.State.idle:
                // The upper bound of the integer Random.Range is exclusive, so the index is 0 to
                // 2.
                animateTrigger = idles[Random.Range(0, idles.Count)];
                break;
            case CharacterState.State.kick:
                animateTrigger = kicks[kicks.Count - 1];
                // Returning to idle makes the next completed clip pick an idle trigger.
                cs.state = CharacterState.State.idle;
                break;
        }
        animator.SetTrigger(animateTrigger);
    }
}
