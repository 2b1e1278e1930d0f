/*
 * Reads the arrow object's sideways aim and finds the configured angle band that holds it,
 * returning either the band's id or a random angle inside that band. The timeout methods use a
 * random aim instead of the arrow's facing. The bands are loaded from GameManager.InGameData in
 * Start, so every lookup needs Start to have run first. GetDropX turns an angle into a sideways
 * drop distance on the side the arrow faces.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ArrowUIControl : MonoBehaviour
{
    [SerializeField]
    private GameObject _arrow;
    [SerializeField]
    private DOTweenAnimation _tween;

    private List<AngleRange> angleRanges = new List<AngleRange>();

    private void Start()
    {
        _arrow = gameObject;
        angleRanges = GameManager.InGameData.angleRanges;
    }

    public void Play()
    {
        _tween.DORestart(false);
    }

    public void Stop()
    {
        _tween.DOPause();
    }

    public string GetCurrentAngle_official()
    {
        float angle = Mathf.Abs(GetAngle(_arrow.transform.forward));

        // A band matches when angle lies in (range - angleInterval, range]. With range 30 and
        // interval 5, 27 matches but 25 does not. If no band matches, indexing [0] throws.
        string id = angleRanges.Where(item => angle <= item.range && angle > item.range - GameManager.InGameData.angleInterval).ToList()[0].id;
        return id;
    }

    public string GetTimeOutAngle_official()
    {
        // The timeout aim is a random angle between 25 and 45 degrees, looked up in the same bands
        // as a real aim.
        float angle = Random.Range(25f, 45f);

        string id = angleRanges.Where(item => angle <= item.range && angle > item.range - GameManager.InGameData.angleInterval).ToList()[0].id;
        return id;
    }

    public float GetCurrentAngle_practice()
    {
        float angle = Mathf.Abs(GetAngle(_arrow.transform.forward));
        angle = angleRanges.
            Where(item => angle <= item.range && angle > item.range - GameManager.InGameData.angleInterval).ToList()[0].GetAngle();
        return angle;
    }

    public float GetTimeOutAngle_practice()
    {
        float angle = Random.Range(25f, 45f);
        angle = angleRanges.
            Where(item => angle <= item.range && angle > item.range - GameManager.InGameData.angleInterval).ToList()[0].GetAngle();
        return angle;
    }

    public float GetDropX(float angle)
    {
        float tableX = GameManager.instance.DropX;
        float rate = tableX / 2;
        float dir = Mathf.Sign(GetAngle(_arrow.transform.forward));
        // The angle as a fraction of maxAngle scales half of DropX, and the sign picks the side.
        // For example, DropX 4, maxAngle 40, angle 20 and an arrow facing left give 2 * 0.5 * -1 =
        // -1.
        float dropX = rate * (angle / GameManager.InGameData.maxAngle) * dir;
        return dropX;
    }

    public Quaternion GetRotate()
    {
        Quaternion result = Quaternion.LookRotation(_arrow.transform.forward);
        return result;
    }

    float GetAngle(Vector3 forward)
    {
        float X = forward.x;
        float Z = forward.z;
        float length = forward.magnitude;
        float sin = X / length;
        // Asin of x over length is the yaw away from straight ahead, in -90..90 degrees and
        // negative to the left. Because z is ignored, a backward-facing arrow reads the same as
        // its mirror facing forward.
        float angle = Mathf.Asin(sin);
        return angle * Mathf.Rad2Deg;
    }

    [System.Serializable]
    public class AngleRange
    {
        public string id;
        public float range;

        public float GetAngle()
        {
            // Returns a random angle in the band's span [range - angleInterval, range].
            float angle = Random.Range(range - GameManager.InGameData.angleInterval, range);
            return angle;
        }
    }
}
