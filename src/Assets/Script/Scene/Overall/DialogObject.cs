/*
 * Asset holding a dialog's title and message, both empty by default.
 */
using UnityEngine;

public class DialogObject : ScriptableObject
{
    public string DialogTitle = string.Empty;
    public string DialogMessage = string.Empty;
}
