/*
 * Plays a character's kick clips on its Animator and gives callers the timing of each kick.
 * KickAnimate sets the state to kick and plays the normal or strong clip. It returns the
 * serialized seconds for that kind. For a strong kick, a coroutine stored in _windUp waits
 * _strongWindUpTime seconds and then freezes the Animator at speed 0. It stays frozen until
 * MotionActive stops any pending freeze and sets the speed back to 1.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class CharacterState : MonoBehaviour
{
    public enum State
    {
        idle,
        kick
    }

    public State state;

    [SerializeField]
    private float _normalKickTime = 0.5f;       // normal_kick: seconds until the foot meets the ball
    [SerializeField]
    private float _strongWindUpTime = 0.5f;     // strong_kick: seconds until the wind-up pose
    [SerializeField]
    private float _strongKickTime = 0.3f;       // strong_kick: seconds from the wind-up until the foot meets the ball

    private Animator _animator;
    private Coroutine _windUp;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    public float KickAnimate(bool strong)
    {
        // A pending freeze from an earlier strong kick is stopped first, so it cannot halt the
        // clip that starts now.
        if (_windUp != null)
            StopCoroutine(_windUp);
        state = State.kick;
        _animator.speed = 1;
        if (strong)
        {
            _animator.Play("strong_kick");
            _windUp = StartCoroutine(HoldAtWindUp());
            return _strongKickTime;
        }
        _animator.Play("normal_kick");
        return _normalKickTime;
    }

    public void MotionActive()
    {
        if (_windUp != null)
        {
            StopCoroutine(_windUp);
            _windUp = null;
        }
        _animator.speed = 1;
    }

    private IEnumerator HoldAtWindUp()
    {
        yield return new WaitForSeconds(_strongWindUpTime);
        _animator.speed = 0;
        _windUp = null;
    }
}
