/*
 * Records each object entering this trigger and disables its collider once it is farther away than
 * its entry distance plus twice this object's x scale. OnTriggerEnter records the target and its
 * distance. Update checks each record, then drops out-of-range records after the loop, because a
 * list cannot change while it is enumerated.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoccerDetectToToggleCollider : MonoBehaviour
{
    private List<ListClass> draw = new List<ListClass>();

    // Update is called once per frame
    void Update()
    {
        List<ListClass> remove = new List<ListClass>();
        foreach (ListClass lc in draw)
        {
            // For example, an object entering at 3 units with x scale 1 is disabled at 5 units or
            // more.
            if(Vector3.Distance(transform.position, lc.target.position) >= lc.distance+ (transform.localScale.x * 2))
            {
                // This disables the first Collider on the target's object, which may not be the
                // one that entered.
                lc.target.GetComponent<Collider>().enabled = false;
                remove.Add(lc);
                Debug.Log("Remove "+lc.target.name);
            }
        }

        foreach (ListClass r in remove)
        {
            draw.Remove(r);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // The ball itself is never tracked.
        if(other.tag.Equals("soccer")) 
        {
            return;
        }
        ListClass lc = new ListClass();
        lc.target = other.transform;
        lc.distance = Vector3.Distance(transform.position, other.transform.position);
        other.enabled = true;
        // An object entering again adds another record.
        draw.Add(lc);
    }

    private class ListClass
    {
        public Transform target;
        public float distance;
    }
}
