/*
 * Links a Toggle to a NavTabGroup, so that turning the toggle on shows this item's view scene with
 * its persistence setting.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class NavTabItem : MonoBehaviour {
    public string view;
    public bool persistence;

    public NavTabGroup group;
    Toggle myToggle; 

    private void Awake()
    {
        myToggle = GetComponent<Toggle>();
    }

    void OnSceneChanged(bool isOn)
    {
        // Turning the toggle off is ignored; the old page closes when another tab opens.
        if(isOn){
            group.ShowTab(view, persistence);
        }
    }

    private void OnEnable()
    {
        myToggle.onValueChanged.AddListener(OnSceneChanged);
    }

    private void OnDisable()
    {
        myToggle.onValueChanged.RemoveListener(OnSceneChanged);
    }

}
