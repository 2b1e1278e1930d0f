/*
 * Pools coin-group objects. GetCoinGroup hands out a random group, moving it from groups to used
 * and activating it. Recycle parents a group back under this object, parks it at _recyclePos,
 * deactivates it and returns it to groups. Start waits for GameManager and its SoccerKick,
 * registers this object, and subscribes Reset to chunkRetry so that a retry recycles every group
 * in use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoinGroupControl : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> groups = new List<GameObject>();

    private List<GameObject> used = new List<GameObject>();

    private Vector3 _recyclePos;

    // Start is called before the first frame update
    IEnumerator Start()
    {
        // Polls once per frame until the singleton and its SoccerKick exist.
        while(GameManager.instance == null || GameManager.instance.SoccerKick == null)
        {
            yield return null;
        }
        GameManager.instance.CoinGroupControl = this;
        GameManager.instance.SoccerKick.chunkRetry += Reset;
    }

    public GameObject GetCoinGroup(GameObject recycle)
    {
        if(recycle != null)
        {
            // The caller's previous group goes back into the pool first, so the same group can be
            // drawn again in this call.
            Recycle(recycle);
        }

        // Returns null while every group is handed out.
        if(groups.Count == 0)
        {
            return null;
        }

        int index = Random.Range(0, groups.Count);
        GameObject result = groups[index];
        used.Add(result);
        groups.RemoveAt(index);
        result.SetActive(true);
        return result;
    }

    public void Recycle(GameObject g)
    {
        if(g == null)
        {
            return;
        }
        g.transform.parent = this.transform;
        g.transform.localPosition = _recyclePos;
        g.SetActive(false);
        groups.Add(g);
        used.Remove(g);
    }

    public void Reset()
    {
        // Works on a copy, because Recycle removes items from used and changing a list while
        // enumerating it throws.
        List<GameObject> targets = new List<GameObject>(used);
        foreach (GameObject go in targets)
        {
            Recycle(go);
        }
    }
}
