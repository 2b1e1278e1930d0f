/*
 * Keeps the first instance to wake up in the static field, and hands out a button style for a Goal
 * by asking its serialized setting.
 */
using UnityEngine;

public class ButtonStyleManager : MonoBehaviour
{
    public enum Goal
    {
        Green,
        Red
    }

    public static ButtonStyleManager instance;

    [SerializeField]
    private ButtonStyleSetting _setting;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public ButtonStyle GetStyle(Goal goal)
    {
        return _setting.GetStyle(goal);
    }
}
