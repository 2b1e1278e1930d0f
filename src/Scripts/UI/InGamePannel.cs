/*
 * Runs the per-shot countdown shown during rounds and passes result calls through to a
 * ResultDialog. Start waits for GameManager.instance, hooks the kicker's retry event and registers
 * this panel with the manager. Update then counts _time down from 11 seconds while a round or
 * WaitForRound is active. It pulses the label once per whole second near the end and forces a
 * timeout kick when the truncated second reaches 0. _timeout keeps the countdown shut and _once
 * keeps the sound to a single play until CloseResult clears them.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

public class InGamePannel : NavPanel
{
    [SerializeField]
    Button _back;
    int _startBounceSecond = 5;
    int _currentStartBounceSecond;
    [SerializeField]
    ResultDialog _resultDialog;
    [SerializeField]
    Text _reciprocalUI;

    float _reciproca = 11f;
    float _time;
    bool _once = true;
    bool _timeout;

    IEnumerator Start()
    {
        // With _reciproca at 11, (int)5.5 gives 5; Update compares truncated seconds against this
        // threshold.
        _startBounceSecond = (int)(_reciproca / 2);
        _time = _reciproca;
        _currentStartBounceSecond = _startBounceSecond;

        while (GameManager.instance == null)
        {
            yield return null;
        }

        // A retry clears _timeout so Update starts counting again on the next shot.
        GameManager.instance.SoccerKick.gameManagerRetry += () =>
        {
            _timeout = false;
        };
        GameManager.instance.InGamePannel = this;
    }

    void Update()
    {
        if (GameManager.instance == null)
            return;
        // While a kick is in flight or after a timeout, the label is blanked and _time restarts at
        // 11, so each shot gets a full countdown.
        if (GameManager.instance.SoccerKick.Kick || _timeout)
        {
            _reciprocalUI.text = string.Empty;
            _time = _reciproca;
            return;
        }

        if (GameManager.instance.CurrentState == GameManager.State.Round1 ||
            GameManager.instance.CurrentState == GameManager.State.Round2 ||
            GameManager.instance.CurrentState == GameManager.State.Round3 ||
            GameManager.instance.CurrentState == GameManager.State.WaitForRound)
        {
            _time -= Time.deltaTime;
            _reciprocalUI.text = _time.ToString("0");

            // The cast truncates, so time reaches 0 once _time drops below 1, even while the
            // rounded label may still read "1". _currentStartBounceSecond starts at 5, so the
            // first countdown first pulses at 4. It is left at 0 afterwards, so later countdowns
            // also pulse at 5.
            int time = (int)_time;
            if (time <= _startBounceSecond && time != _currentStartBounceSecond)
            {
                if (_once)
                {
                    _once = false;
                    AudioManager.instanse.Play(UI.counting_down, 1.0f);
                }
                ReciprocalBounce();
                _currentStartBounceSecond = time;

                if (time <= 0)
                {
                    _timeout = true;
                    GameManager.instance.SoccerKick.TimeOutKick();
                }
            }
        }
    }

    internal void InitResult()
    {
        _resultDialog.AssignEvent(GameManager.instance.PracticeOrNot);
    }

    internal void ShowResult()
    {
        _resultDialog.ResultFadeInBegin();
    }

    internal void CloseResult()
    {
        _resultDialog.Reset();
        _resultDialog.CloseResult();

        _once = true;
        _timeout = false;
    }

    internal void SetResult(int rank, string playerID, string totalScore)
    {
        _resultDialog.SetResult(rank, playerID, totalScore);
    }

    internal void SetResult(int round, string score)
    {
        _resultDialog.SetResult(round, score);
    }


    /// <summary>
    /// SetRelative makes DOScale add 0.2 to the current scale, and two Yoyo loops grow the label
    /// and then shrink it back; DOPause first pauses any earlier tween on the same RectTransform.
    /// </summary>
    void ReciprocalBounce()
    {
        RectTransform reciprocalRect = _reciprocalUI.GetComponent<RectTransform>();
        reciprocalRect.DOPause();
        _reciprocalUI.GetComponent<RectTransform>().DOScale(0.2f, 0.2f).SetRelative().SetEase(Ease.OutBounce).SetLoops(2, LoopType.Yoyo);
    }
}
