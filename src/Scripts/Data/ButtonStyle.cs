/*
 * Serializable pairing of a button goal with its color, white by default.
 */
using System;
using UnityEngine;

[Serializable]
public class ButtonStyle
{
    public ButtonStyleManager.Goal goal;
    public Color color = Color.white;
}
