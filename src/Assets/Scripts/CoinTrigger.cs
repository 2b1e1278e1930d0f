/*
 * When any collider enters, it collects the linked coin: it hides it, adds one to
 * ScoreManager.Coin and plays the pickup sound.
 */
using UnityEngine;

public class CoinTrigger : MonoBehaviour
{
    [SerializeField]
    private GameObject _coin;

    public GameObject Coin { get => _coin; set => _coin = value; }

    private void OnTriggerEnter(Collider other)
    {
        if (Coin == null)
        {
            return;
        }

        // An inactive coin counts as already collected, so repeat entries score nothing.
        if (!Coin.activeSelf)
        {
            return;
        }

        Coin.SetActive(false);
        ScoreManager.Coin++;
        AudioManager.instanse.Play(Sound.GetCoin2, 1f);
    }
}
