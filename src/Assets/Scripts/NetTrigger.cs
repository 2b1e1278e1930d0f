/*
 * When an object tagged "soccer" enters the net trigger, it sets ScoreManager.StopGoal and plays
 * the cheering and net-hit sounds.
 */
using UnityEngine;

public class NetTrigger : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if(other.tag.Equals("soccer"))
        {
            ScoreManager.StopGoal = true;
            AudioManager.instanse.Play(Sound.Cheering, 1f);
            AudioManager.instanse.Play(Sound.hit_Net, 1f);
        }
    }
}
