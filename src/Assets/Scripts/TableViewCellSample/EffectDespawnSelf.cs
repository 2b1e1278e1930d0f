/*
 * Each time the object is enabled, waits effectTime seconds and then hands its transform back to
 * the shared effect pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EffectDespawnSelf : MonoBehaviour
{
    public float effectTime;

    private void OnEnable()
    {
        StartCoroutine(Disppear());
    }

    IEnumerator Disppear()
    {
        yield return new WaitForSeconds(effectTime);

        Transform t = transform;
        EffectPool.Instanse.Despawn(ref t);
    }
}
