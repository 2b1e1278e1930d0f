/*
 * Shades the images in steps of rising brightness, then, while enabled, brightens each toward the
 * final shade every frame and resets it on arrival.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;

public class LoadingAnimate : MonoBehaviour
{
    public List<Image> images = new List<Image>();
    public Color fromColor;

    private float interval;

    private Color _toColor;

    private bool _run;

    private void OnEnable()
    {
        _run = true;
    }

    private void OnDisable()
    {
        _run = false;
    }

    private void Start()
    {
        interval = (1f / 12f);

        Color c = fromColor,l =c;

        // After the reverse, the list's last image takes fromColor.
        images.Reverse();

        for (int i = 0; i < images.Count; i++)
        {
            images[i].color = l;
            // Each step adds 1/12 per channel: from black, twelve images get 0, 0.083 up to 0.917,
            // and all but the first get alpha 1.
            l = new Color(c.r + interval, c.g + interval, c.b + interval, 1);
            c = l;
        }

        _toColor = images[images.Count -1 ].color;
    }

    private void Update()
    {
        if (!_run)
            return;

        foreach (Image image in images)
        {
            if (!ColorCheck(image.color, _toColor))
            {
                // Each frame closes 1/24 of the remaining gap.
                image.color = Color.LerpUnclamped(image.color, _toColor, (interval * .5f));
            }
            else if (ColorCheck(image.color, _toColor))
            {
                image.color = fromColor;
            }
        }
    }

    private bool ColorCheck(Color from, Color to)
    {
        // Within 0.15 per channel counts as arrived; alpha is ignored.
        var rgbEts = 0.15f;

        if (Mathf.Abs(from.r - to.r) <= rgbEts && Mathf.Abs(from.g - to.g) <= rgbEts && Mathf.Abs(from.b - to.b) <= rgbEts)
        {
            return true;
        }

        return false;
    }
}
