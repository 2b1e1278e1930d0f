/*
 * Tuning asset for the throw: landing distance and height limits, power and angle step settings,
 * and the power and angle range lists. AssignPower and AssignAngle tag a matching range entry with
 * an id.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class InGameData : ScriptableObject
{
    /// <summary>
    /// Matching tolerance: a power of 100.05 matches an entry of 100, but 100.2 does not.
    /// </summary>
    static float EPSLION = 0.1f;
    [Header("最遠落點")]
    public float maxDistanceZ = 77777f;
    [Header("最高高度")]
    public float maxDistanceY = 1900f;
    [Header("落點超過此點後，高度變固定在最高")]
    public float DistanceToMaxY = 10000;

    [Space(20)]
    [Header("力道級距間隔值")]
    public float powerInterval = 50;
    [Header("最大力道")]
    public float maxPower = 1000;
    [Header("力道級距列表")]
    public List<PowerSliderControl.PowerRange> powerRanges = new List<PowerSliderControl.PowerRange>();

    [Space(20)]
    [Header("角度級距間隔值")]
    public float angleInterval = 2.5f;
    [Header("最大角度")]
    public float maxAngle = 45;
    [Header("角度級距列表")]
    public List<ArrowUIControl.AngleRange> angleRanges = new List<ArrowUIControl.AngleRange>();

    public void AssignPower(float power, string id) {
        // Only the first entry within EPSLION gets the id; if none matches, nothing changes.
        var lists = powerRanges.Where(item => Mathf.Abs(item.power - power) <= EPSLION);
        if (lists.Any())
        {
            lists.ToList()[0].id = id;
        }
    }
    public void AssignAngle(float angle, string id) {
        var lists = angleRanges.Where(item => Mathf.Abs(item.range - angle) <= EPSLION);
        if (lists.Any())
        {
            lists.ToList()[0].id = id;
        }
    }
}
