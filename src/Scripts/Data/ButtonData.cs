/*
 * Asset of button styles, looked up by goal; GetStyle returns the first match and throws if none
 * matches.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class ButtonStyleSetting : ScriptableObject
{
    public List<ButtonStyle> buttonStyles = new List<ButtonStyle>();

    public ButtonStyle GetStyle(ButtonStyleManager.Goal goal) {
        var styles = buttonStyles.Where(item => item.goal == goal);
        return styles.ToList()[0];
    }
}
