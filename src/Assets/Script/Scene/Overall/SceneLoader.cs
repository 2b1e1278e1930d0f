/*
 * Loads the game's scenes by the enum value's name, either at once or in a coroutine that can show
 * the loading dialog until the load finishes. The first instance to wake up becomes the static
 * instance, and later ones leave it unchanged.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    public enum Scenes
    {
        Login,
        Menu,
        Game
    }

    public static SceneLoader instance;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public void LoadScene(Scenes scene)
    {
        SceneManager.LoadScene(scene.ToString());
    }

    public void LoadSceneAsync(Scenes scene, bool loading)
    {
        StartCoroutine(LoadSceneAsyncIE(scene, loading));
    }

    private IEnumerator LoadSceneAsyncIE(Scenes scene, bool loading)
    {
        if (loading)
        {
            DialogManager.instance.ShowLoading();
        }
        // The coroutine waits here until the async load reports done, and only then closes the
        // loading dialog.
        yield return SceneManager.LoadSceneAsync(scene.ToString());
        if (loading)
        {
            DialogManager.instance.CloseLoading();
        }
    }
}
