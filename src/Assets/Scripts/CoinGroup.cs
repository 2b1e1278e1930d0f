using UnityEngine;

public class CoinGroup : MonoBehaviour
{
    public void Reset()
    {
        CoinTrigger[] coins = transform.GetComponentsInChildren<CoinTrigger>();
        foreach (CoinTrigger trigger in coins)
        {
            if (!trigger.gameObject.activeSelf && trigger.Coin != null)
            {
                trigger.gameObject.SetActive(true);
            }
        }
    }
}
