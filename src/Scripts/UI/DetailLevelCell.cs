/*
 * Labels the cell "#n" from level's integer value at Start; Assign sets the people text.
 */
using UnityEngine;
using UnityEngine.UI;

public class DetailLevelCell : MonoBehaviour
{
    public Level level;
    public Text label;
    public Text people;

    void Start()
    {
        label.text = "#" + (int)level;
    }

    public void Assign(string people)
    {
        this.people.text = people;
    }
}
