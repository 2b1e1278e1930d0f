/*
 * Counts a coin figure down from the inspector value i to zero on screen while a counting sound
 * loops. Start shows the full value and starts the clip. Each Update then subtracts a random step
 * and restarts the clip as it nears its end, until the count reaches zero and the sound stops.
 */
using UnityEngine;
using UnityEngine.UI;

public class Test2 : MonoBehaviour
{
    public int i;

    [SerializeField]
    private Text _coinText;

    private CanvasGroup _resultGroup;

    private Coroutine _fadein;

    private bool _coinCountDownPlay = false;

    private float _totalScore = 0;
    private float _totalCoin;

    private float _audioCountLength;
    private float _time;

    private float _countTimeLimit;

    private void Start()
    {
        _coinText.text = string.Empty + i;

        _totalCoin = i;

        _audioCountLength = AudioManager.instanse.GetLength(UI.score_count);

        _countTimeLimit = _totalCoin / (_audioCountLength * 60);

        _coinCountDownPlay = true;

        AudioManager.instanse.Play(UI.score_count, 1f);
    }

    private void Update()
    {
        if (!_coinCountDownPlay)
            return;

        // The step is a random value between 1 and 7.5% of what remains, so 1000 drops by 1 to 75
        // this frame, and the steps shrink as the total falls.
        _totalCoin -= Random.Range(1, _totalCoin * 0.075f);
        _coinText.text = _totalCoin.ToString("0");

        _time += Time.deltaTime;

        // Restarts the clip once 90% of its length has passed since the last start.
        if (_time >= _audioCountLength * .9f)
        {

            _time = 0;

            AudioManager.instanse.Stop(AudioManager.AudioType.UI);
            AudioManager.instanse.Play(UI.score_count, 1f);
        }

        if (_totalCoin <= 0)
        {
            _coinCountDownPlay = false;
            _coinText.text = "0";
            _time = _totalCoin = 0;

            AudioManager.instanse.Stop(AudioManager.AudioType.UI);
        }
    }
}
