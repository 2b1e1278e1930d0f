/*
 * Holds a panel, the navigation effect used with it, and a close flag that defaults to true.
 */
using UnityEngine;

/// <summary>
/// Object here is UnityEngine.Object.
/// </summary>
internal class NavHistory : Object
{
    public NavPanel panel;
    public NavController.NavEffect effect;
    public bool close = true; //關閉的動畫中，對 panenl 進行 recycle.

    public NavHistory(NavPanel _panel, NavController.NavEffect _effect)
    {
        panel = _panel;
        effect = _effect;
    }

    public override string ToString()
    {
        return panel.name + ", effect: " + effect.ToString();
    }
}
