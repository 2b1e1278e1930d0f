/*
 * Top navigation bar that passes back-button clicks on to whatever action a caller assigns to
 * OnBackButtonAction.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class NavBar : MonoBehaviour {

    protected string title;
    public UnityAction OnBackButtonAction;

    [Header("Linked Components")]
    [SerializeField]
    protected Button backButton;

    public void SetTitle(string value) {
    }

    public string GetTitle() {
        return title;
    }

    void OnBackClick() {
        // A click with no action assigned is ignored.
        if (OnBackButtonAction != null)
            OnBackButtonAction();
    }

    void OnEnable() {
        // The listener is added on enable and removed on disable, so toggling the object does not
        // stack duplicate listeners.
        if (backButton != null)
            backButton.onClick.AddListener(OnBackClick);
    }

    void OnDisable() {
        if (backButton != null)
            backButton.onClick.RemoveListener(OnBackClick);
    }
}
