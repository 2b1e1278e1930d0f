/*
 * Switches between tab pages, each of which is a scene loaded additively: showing a tab opens its
 * scene and then closes the one that was current. Persistent tabs stay loaded, and only their root
 * objects are enabled or disabled, except roots whose names start with excapePrefix. Other tabs
 * are loaded and unloaded each time. The current tab name is static, so every instance shares it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[RequireComponent(typeof(ToggleGroup))]
public class NavTabGroup : MonoBehaviour
{
    public static string currentTab;
    public string initialScene;

    [Tooltip("不被 TabView 開啟關閉控制的例外元件開頭名")]
    public string excapePrefix = "_";
    /// <summary>
    /// A name shown once with persistence stays in this table, so it remains persistent for later
    /// calls without the flag.
    /// </summary>
    System.Collections.Hashtable cachetable = new System.Collections.Hashtable();

    public void ShowTab(string _name)
    {
        if (!string.Equals(_name, currentTab))
        {
            StartCoroutine(OnShowTab(_name));
        }
    }

    /// <summary>
    /// 設定是否要保持記憶體型態.
    /// </summary>
    /// <param name="_name"></param>
    public void ShowTab(string _name, bool persistence)
    {
        // Cancels a switch that is still running before starting the next one.
        StopAllCoroutines();

        if (persistence && !cachetable.ContainsKey(_name))
        {
            cachetable.Add(_name, true);
        }

        if (!string.Equals(_name, currentTab))
        {
            StartCoroutine(OnShowTab(_name));
        }
    }

    IEnumerator OnShowTab(string _name)
    {

        // The new page is opened before the old one is closed; an empty name only closes the
        // current page and clears currentTab.
        if (!string.IsNullOrEmpty(_name))
        {
            bool persistence = cachetable.ContainsKey(_name);
            OpenRootPage(_name, persistence);
        }

        if (!string.IsNullOrEmpty(currentTab))
        {
            bool persistence = cachetable.ContainsKey(currentTab);
            CloseRootPage(currentTab, persistence);
        }

        currentTab = _name;

        yield return new WaitForSeconds(.1f);

        yield return new WaitForSeconds(.2f);
    }

    /// <summary>
    /// 開啟場景 
    /// </summary>
    /// <param name="_name"></param>
    /// <param name="persistence"></param>
    public void OpenRootPage(string _name, bool persistence)
    {
        Scene s = SceneManager.GetSceneByName(_name);

        // A persistent scene that is not yet loaded falls through to an additive load.
        if (persistence && s.isLoaded)
        {
            //It still keeps objects in memory. Just enable.
            var list = s.GetRootGameObjects();

            foreach (GameObject root in list)
            {
                // IndexOf == 0 means the name starts with the prefix, and those roots are left as
                // they are.
                if (root.name.IndexOf(excapePrefix) != 0)
                {
                    root.SetActive(true);
                }
            }
        }
        else
        {
            SceneManager.LoadScene(_name, LoadSceneMode.Additive);
        }
    }

    /// <summary>
    /// 關閉場景 
    /// </summary>
    /// <param name="_name"></param>
    /// <param name="persistence"></param>
    public void CloseRootPage(string _name, bool persistence)
    {
        Scene s = SceneManager.GetSceneByName(_name);

        // A scene that is not loaded is left alone.
        if (s.isLoaded)
        {
            if (persistence)
            {
                //It still keeps objects in memory. Just disable.

                var list = s.GetRootGameObjects();

                foreach (GameObject root in list)
                {
                    if (root.name.IndexOf(excapePrefix) != 0)
                    {
                        root.SetActive(false);
                    }
                }
            }
            else
            {
                SceneManager.UnloadScene(_name);
            }
        }
    }
}
