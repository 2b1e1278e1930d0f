/*
 * Every frame, shows the current kick distance in the score label with an m suffix, so a distance
 * of 12 reads 12m.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreManager : MonoBehaviour
{
    public static float Score;
    public static int Coin;
    public static bool StopGoal;

    public Text scoreText;
    // Update is called once per frame
    void Update()
    {
        scoreText.text = GameManager.instance.SoccerKick.Distance.ToString() + "m";
    }
}
