/*
 * Moves the model to local Z 48 once at start when the screen's width-to-height ratio matches a
 * fixed value within 0.001.
 */
using UnityEngine;

/// <summary>
/// 模型Z軸微調
/// </summary>
public class ModelPosition : MonoBehaviour
{
    void Start()
    {
        var ratio = Screen.width * 1f / (Screen.height * 1f);
        var r = 0.001f;
        if (System.Math.Abs(ratio - 0.47368422f) < r)
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 48);
    }
}
