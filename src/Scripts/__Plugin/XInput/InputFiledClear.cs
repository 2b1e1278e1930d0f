/*
 * A button that clears the text of the first InputField found under its parent when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputFiledClear : MonoBehaviour
{
    private Button _clear;
    private InputField _inputField;

    private void Start()
    {
        _clear = GetComponent<Button>();
        // The search covers the parent and all its children, this button included.
        _inputField = transform.parent.GetComponentInChildren<InputField>();

        _clear.onClick.AddListener(Clear);
    }

    private void Clear()
    {
        _inputField.text = string.Empty;
    }
}
