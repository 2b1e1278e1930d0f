/*
 * Turns back on every inactive coin found on CoinTrigger children, so the coins can be collected
 * again.
 */
using UnityEngine;

public class CoinGroup : MonoBehaviour
{
    public void Reset()
    {
        CoinTrigger[] coins = transform.GetComponentsInChildren<CoinTrigger>();
        foreach (CoinTrigger trigger in coins)
        {
            if (trigger.Coin != null && !trigger.Coin.activeSelf)
            {
                trigger.Coin.SetActive(true);
            }
        }
    }
}
