/*
 * Keeps the first object of each name alive across scene loads and destroys any later one with
 * that name.
 */
using System.Collections.Generic;
using UnityEngine;

public class DontDestroy : MonoBehaviour
{
    /// <summary>
    /// Matches by name only, so unrelated objects with one name count as copies.
    /// </summary>
    private static List<string> caches = new List<string>();

    private void Awake()
    {
        if (!caches.Contains(name))
        {
            DontDestroyOnLoad(gameObject);
            caches.Add(name);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
