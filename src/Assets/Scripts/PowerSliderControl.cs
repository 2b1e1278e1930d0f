/*
 * Runs a power meter slider that swings back and forth until a kick choice freezes it, then maps
 * the slider's distance from the centre to a configured power band. The bands come from
 * GameManager.InGameData in Start. The retry event unfreezes and shows the slider, and the kick
 * event hides it. Each determine and timeout method sets _determine before it reads, so the slider
 * stays on the value it reported.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PowerSliderControl : MonoBehaviour
{
    public Slider powerSlider;
    public float powerSliderSpeed = 1;

    private bool _powerSliderDirect;
    private bool _determine;
    private float _totalSliderHeigh;

    private List<PowerRange> powerRange = new List<PowerRange>();

    // Start is called before the first frame update
    void Start()
    {
        GameManager.instance.SoccerKick.sliderRetry += DtermineOff;
        GameManager.instance.SoccerKick.KickClickAction += HideSlider;
        powerRange = GameManager.InGameData.powerRanges;
        _totalSliderHeigh = powerSlider.GetComponent<RectTransform>().sizeDelta.x;
    }

    // Update is called once per frame
    void Update()
    {
        PowerSliderUpdate();
    }

    void PowerSliderUpdate()
    {
        if (_determine)
        {
            return;
        }

        float power = 0;
        if (_powerSliderDirect)
        {
            // These two steps give 0.5 - |value - 0.5|, which is 0 at either end and 0.5 at the
            // centre: value 0.9 gives 0.1. The slider therefore moves fastest in the middle, and
            // the deltaTime-squared term keeps it moving off an end where power is zero.
            power = Mathf.Abs(powerSlider.value - 0.5f);
            power = Mathf.Abs(power - 0.5f);
            powerSlider.value += (powerSliderSpeed * power * Time.deltaTime) + (powerSliderSpeed * Mathf.Pow(Time.deltaTime, 2));
            // The turn happens at 0.98 rather than 1 because the step shrinks toward zero near the
            // ends and might take a long time to reach 1.
            if (powerSlider.value >= 0.98f)
            {
                _powerSliderDirect = false;
            }
        }
        else
        {
            power = Mathf.Abs(powerSlider.value - 0.5f);
            power = Mathf.Abs(power - 0.5f);
            powerSlider.value -= (powerSliderSpeed * power * Time.deltaTime) + (Mathf.Pow(Time.deltaTime, 2));
            // Turns upward near the bottom end, mirroring the check at 0.98.
            if (powerSlider.value <= 0.02f)
            {
                _powerSliderDirect = true;
            }
        }
    }

    void DtermineOff()
    {
        _determine = false;
        powerSlider.gameObject.SetActive(true);
    }

    void HideSlider()
    {
        powerSlider.gameObject.SetActive(false);
    }

    public string DeterminePower_official()
    {
        _determine = true;
        // Power here is the distance from the centre, from 0 to 0.5, so both ends give 0.5 and the
        // centre gives 0.
        float power = Mathf.Abs(powerSlider.value - 0.5f);

        // A band matches when power lies in (range - powerInterval, range]. If no band matches,
        // [0] throws.
        string id = powerRange.Where(item => power <= item.range && power > item.range - GameManager.InGameData.powerInterval).ToList()[0].id;

        return id;
    }

    public string GetTimeOutPower_official()
    {
        _determine = true;
        // On timeout a random power between 0.275 and 0.5 stands in for the slider reading.
        float power = Random.Range(0.275f, 0.5f);

        string id = powerRange.Where(item => power <= item.range && power > item.range - GameManager.InGameData.powerInterval).ToList()[0].id;

        return id;
    }

    public float DeterminePower_practice()
    {
        _determine = true;
        float power = Mathf.Abs(powerSlider.value - 0.5f);

        power = powerRange.Where(item => power <= item.range && power > item.range - GameManager.InGameData.powerInterval).ToList()[0].GetPower();

        return power;
    }

    public float GetTimeOutPower_practice()
    {
        _determine = true;
        float power = Random.Range(0.275f, 0.5f);

        power = powerRange.Where(item => power <= item.range && power > item.range - GameManager.InGameData.powerInterval).ToList()[0].GetPower();

        return power;
    }

    [System.Serializable]
    public class PowerRange
    {
        public string id;
        public float range;
        public float power;

        public float GetPower()
        {
            // The result is drawn from [power - powerInterval, power], using the band's power
            // field and not its range.
            return Random.Range(power - GameManager.InGameData.powerInterval, power);
        }
    }
}
