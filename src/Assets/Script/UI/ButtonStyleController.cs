using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonStyleController : MonoBehaviour
{
    // A special button keeps the look its owner gives it with SetGoal; the others take the Green look.
    public bool SpecialButton;

    private void Start()
    {
        if (!SpecialButton)
        {
            SetGoal(ButtonStyleManager.Goal.Green);
        }
    }

    public void ChangeText(string phrase)
    {
        GetComponentInChildren<TextController>(true).ChangeText(phrase);
    }

    public void SetGoal(ButtonStyleManager.Goal goal)
    {
        Image image = GetComponent<Image>();
        if (image != null)
        {
            image.color = ButtonStyleManager.instance.GetStyle(goal).color;
        }
    }
}
