/*
 * Drives one soccer kick, from touch input through flight to rest and reset. In Update, taps first
 * fix the power and then the angle. In practice or while waiting for a round these are numbers
 * computed here; otherwise they are ID strings handed to GameManager. The numeric path computes a
 * launch velocity and plays the character animation, then applies velocity, torque and gravity
 * once the animation time has passed. Each FixedUpdate then handles finger-drag steering, a single
 * coin spawn on the way down and braking until the ball rests. StopCurrent records Distance as the
 * score and schedules Retry, while RetryReSet restores the ball, flags, scores and start camera.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Cinemachine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SoccerKick : MonoBehaviour
{
    /// <summary>
    /// Raised by Retry after a stop; RetryReSet raises the camera, chunk and slider actions, in
    /// that order.
    /// </summary>
    public System.Action gameManagerRetry;
    public System.Action cameraRetry;
    public System.Action chunkRetry;
    public System.Action sliderRetry;
    /// <summary>
    /// Raised in KickAssignVelicity at the moment the ball is launched.
    /// </summary>
    public System.Action KickClickAction;

    [SerializeField] private bool _dev = false;
    #region 角色
    [Space(10)]
    [Header("Character")]
    [SerializeField] private CharacterState characterState;
    #endregion

    #region 足球
    [Space(10)]
    [Header("Soccer")]
    [SerializeField] Rigidbody _socRig;
    [SerializeField] private PowerSliderControl _powerSliderControl;
    [SerializeField] private ArrowUIControl _arrowUIControl;
    #endregion
    #region 音效 FX
    [Space(10)]
    [Header("FX")]
    [SerializeField] GameObject _chargeFX;
    [SerializeField] GameObject _bombFX;
    [SerializeField] private List<GameObject> _soccerFX = new List<GameObject>();
    #endregion
    #region power
    [Space(10)]
    [Header("Value")]

    [SerializeField] float _power;
    [SerializeField] float _angle;
    [SerializeField] float _heightToSpawnCoin;
    /// <summary>
    /// KickUpdate brakes a grounded ball only while its y is below this value.
    /// </summary>
    [SerializeField] private float _heightMaxToStop = 20f;
    /// <summary>
    /// Scales both the steering force and the clamp on it in ControlSoccerOrientation.
    /// </summary>
    [SerializeField] private float _sensityOfOperate = 50f;

    /// <summary>
    /// Updated on every steering step, so each delta is movement since the previous fixed step.
    /// </summary>
    private Vector2 _originTouch = Vector2.zero;
    /// <summary>
    /// Captured in Start; used as the Distance origin and the reset position.
    /// </summary>
    private Vector3 _originPos = Vector3.zero;
    private Vector3 _direct = Vector3.zero;
    private Vector3 _kickVelicity = Vector3.zero;
    private Vector3 _nowPosition = Vector3.zero;

    /// <summary>
    /// Seconds the ball has looked grounded; at 2 the stop phase begins.
    /// </summary>
    private float _stayVelicityTime;
    private float _performTime;
    private float _stopSoccerInTime = 5f;

    private bool _stopSoccer;
    private bool _stayOnGround;
    private bool _powerSliderDirect;
    private bool _stopToRetry;
    private bool _strongKick;
    private bool _kick;
    private bool _spawnCoin;
    /// <summary>
    /// True when y moved less than 0.01 between two fixed steps, treated like ground contact.
    /// </summary>
    private bool _sameHeightLongTime;

    internal int round = 1;

    /// <summary>
    /// An empty _powerID means the official power is not chosen yet, so the next tap picks power
    /// rather than angle.
    /// </summary>
    private string _powerID = string.Empty;
    private string _angleID = string.Empty;
    #endregion
    #region Camera
    [Space(10)]
    [Header("Camera")]
    [SerializeField] CinemachineBrain _brain;
    [SerializeField] GameObject _startCamera;
    [SerializeField] GameObject _followCamera;
    #endregion

    #region Function
    public bool Kick { get { return _kick; } }
    public Rigidbody Soccer { get { return _socRig; } }
    public bool StayOnGround { set { _stayOnGround = value; } }
    public bool Dev { get { return _dev; } }
    public float Distance
    {
        get
        {
            // Forward z displacement only. A start at z 0 and a ball at z 35 gives 35; the value
            // is 0 before the kick.
            float distance = _kick ? (_socRig.transform.position - _originPos).z : 0f;
            return distance;
        }
    }
    public bool SpawnCoin { get { return _spawnCoin; } }

    private void Start()
    {
        GameManager.instance.SetSoccerKick(this);

        _originPos = _socRig.transform.position;
        // Gravity stays off until launch; KickUpdate also returns while gravity is off, so stop
        // detection cannot run before the ball flies.
        _socRig.useGravity = false;

        AudioManager.instanse.Play(Music.in_game);
    }
    private void Update()
    {
        KickOperate();
    }

    private void FixedUpdate()
    {
        KickUpdate();
        HeightToSpawnCoinCheck();
        ControlSoccerOrientation();
    }

    #region Operate
    private void KickOperate()
    {
        // Taps are taken only with exactly one finger, before a kick and outside the stop phase.
        if (Input.touchCount == 1 && !_kick && !_stopSoccer)
        {
            Touch touch = Input.GetTouch(0);
            // A release over a UI element is ignored, so button presses do not count as kick taps.
            if (touch.phase == TouchPhase.Ended && !EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
            {
                KickClick();
            }
        }
    }
    private void ControlSoccerOrientation() //向下踢傾球
    {
        if (!_kick || _stopSoccer)
        {
            return;
        }

        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                _originTouch = Input.GetTouch(0).position;
            }

            else if (Input.GetTouch(0).phase == TouchPhase.Stationary || Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                // Example: the finger moves from x 500 to 490, so deltaX = 10 * 50 = 500. With a
                // y-z speed of 20 the clamp is ±1000, and a force of -500 on x pushes the ball the
                // way the finger moved.
                float deltaX = _originTouch.x - Input.GetTouch(0).position.x;
                deltaX *= _sensityOfOperate;
                _originTouch = Input.GetTouch(0).position;
                // The clamp grows with the current y-z speed, so a slow ball can only be steered
                // weakly.
                Vector3 currVelicity = new Vector3(0, _socRig.velocity.y, _socRig.velocity.z);
                float x = Mathf.Clamp(deltaX, -currVelicity.magnitude * _sensityOfOperate, currVelicity.magnitude * _sensityOfOperate);
                _socRig.AddForce(new Vector3(-x, 0f, 0f));
            }
        }

    }

    private void HeightToSpawnCoinCheck()
    {
        // _spawnCoin latches, so coins spawn at most once until RetryReSet clears it.
        if (!_kick || _spawnCoin) return;
        Vector3 pos = _socRig.transform.position;
        // Negative y velocity is required, so passing this height on the way up does not trigger
        // the spawn.
        if (pos.y <= _heightToSpawnCoin && _socRig.velocity.y < 0)
        {
            _spawnCoin = true;
            _socRig.GetComponent<SoccerCollision>().ChunkToSpawnCoin();
        }
    }
    #endregion
    #region Kick
    private void KickUpdate()
    {
        // _stopToRetry makes the stop sequence run once per kick.
        if (!_kick || _stopToRetry || !_socRig.useGravity) return;

        // Must run before _nowPosition is overwritten, since it compares against the previous
        // step's position.
        _sameHeightLongTime = Mathf.Abs(_socRig.transform.position.y - _nowPosition.y) < 0.01f;
        _nowPosition = _socRig.transform.position;

        if (_socRig.transform.position.y < -100f) //stay law surface
        {
            StartCoroutine(OutScene());
            Debug.LogError("Soccer is out of scene! retry!");
            return;
        }

        float stopVelociry = 0.1f;
        Vector3 currVelicity = new Vector3(0, _socRig.velocity.y, _socRig.velocity.z);

        // Once grounded, the stop phase begins after 2 seconds or as soon as y-z speed drops under
        // 45.
        if ((_stayOnGround || _sameHeightLongTime) && !_stopSoccer)
        {
            _stayVelicityTime += Time.fixedDeltaTime;
            if (_stayVelicityTime >= 2f || currVelicity.magnitude < 45f)
            {
                _stopSoccer = true;
            }
        }

        else if (!_stayOnGround && !_sameHeightLongTime && _stopSoccer) _stopSoccer = false;
        else _stayVelicityTime = 0;


        // Braking only touches x and z, leaving y to gravity.
        if (_stopSoccer && (_stayOnGround || _sameHeightLongTime) && _socRig.transform.position.y < _heightMaxToStop)
        {

            // Example: at speed 30 with a 0.02 step, 30 * 0.02 * 0.84 = 0.504 is removed per step;
            // under speed 1 all horizontal velocity is removed at once.
            Vector3 dragDt = _socRig.velocity.magnitude < 1 ? _socRig.velocity : _socRig.velocity * Time.fixedDeltaTime * 0.84f;
            _socRig.velocity -= new Vector3(dragDt.x, 0f, dragDt.z);

            Vector3 angularDt = _socRig.angularVelocity * Time.fixedDeltaTime * 0.4f;
            _socRig.angularVelocity -= angularDt;

            // This test uses the y-z speed taken before this step's braking.
            if (Mathf.Abs(currVelicity.magnitude) < stopVelociry)
            {
                StopCurrent();
            }
        }

        else if (ScoreManager.StopGoal)
        {
            // When not braking, a goal flag from ScoreManager ends the kick at once.
            StopCurrent();
        }
    }
    /// <summary>
    /// Freezes the ball, stores Distance as the score and calls Retry after the delay: 3 s by
    /// default, 3.4 s from OutScene.
    /// </summary>
    private void StopCurrent(float delay = 3f)
    {
        _stopToRetry = true;
        _socRig.useGravity = false;
        _socRig.velocity = _socRig.angularVelocity = Vector3.zero;
        ScoreManager.Score = Distance;
        AudioManager.instanse.Play(Sound.game_end, 1f);
        
        // Invoke looks the method up by name, so renaming Retry breaks this call.
        Invoke("Retry", delay);

        Debug.Log("Retry");
    }

    private void KickClick()
    {
        float inputZeroValue = 0.001f;
        if (GameManager.instance.PracticeOrNot || GameManager.instance.CurrentState == GameManager.State.WaitForRound)
        {
            // In practice, a power still within 0.001 of zero means this tap sets power; the next
            // tap sets the angle.
            if (Math.Abs(_power) < inputZeroValue) AssignPower(_powerSliderControl.DeterminePower_practice());
            else AssignAngle(_arrowUIControl.GetCurrentAngle_practice());
        }
        else if (string.IsNullOrEmpty(_powerID)) AssignPower(_powerSliderControl.DeterminePower_official());
        else AssignAngle(_arrowUIControl.GetCurrentAngle_official());
    }
    private void AssignPower(float power)
    {
        _power = power;
        _arrowUIControl.Play();
    }
    /// <summary>
    /// The numeric angle is the second tap and starts the launch via VelicityCaculate.
    /// </summary>
    private void AssignAngle(float angle)
    {
        _angle = angle;
        _arrowUIControl.Stop();
        VelicityCaculate();
    }

    private void AssignPower(string powerID)
    {
        _powerID = powerID;
        _arrowUIControl.Play();
    }
    /// <summary>
    /// Sets _kick, which blocks further taps and enables steering, but computes no velocity;
    /// SetPowerAngle is the public path that supplies numbers and launches.
    /// </summary>
    private void AssignAngle(string angleID)
    {
        _angleID = angleID;
        _arrowUIControl.Stop();
        _kick = true;
        GameManager.instance.SetPowerAngleID(_powerID, _angleID);
    }

    public void SetPowerAngle(float power, float angle)
    {
        _power = power;
        _angle = angle;
        VelicityCaculate();
    }
    private void VelicityCaculate()
    {
        _kick = true;
        _kickVelicity = CalculateLaunchVelocity(_angle);

        // Strong kick: power within powerInterval of maxPower and angle no more than
        // angleInterval. With max 100, interval 10 and angleInterval 5, power 92 at angle 3
        // qualifies.
        if (_power >= GameManager.InGameData.maxPower - GameManager.InGameData.powerInterval && _angle <= GameManager.InGameData.angleInterval)
        {
            _strongKick = true;
            SoccerFX();
        }
        else
        {
            CharacterAnimate();
        }
    }

    /// <summary>
    /// Starts the strong kick animation now and delays CharacterAnimate by 1 s while the charge
    /// effect plays.
    /// </summary>
    private void SoccerFX()
    {
        _chargeFX.SetActive(true);
        AudioManager.instanse.Play(Sound.ball_power, 1f);
        _performTime = characterState.KickAnimate(_strongKick);
        Invoke("CharacterAnimate", 1f);
    }

    /// <summary>
    /// For a strong kick the animation is already running, so only MotionActive is called; either
    /// way, launch waits _performTime seconds.
    /// </summary>
    private void CharacterAnimate()
    {
        if (_strongKick) characterState.MotionActive();
        if (!_strongKick) _performTime = characterState.KickAnimate(_strongKick);
        Invoke("KickAssignVelicity", _performTime);
    }
    private void KickAssignVelicity()
    {
        KickClickAction?.Invoke();
        if (_strongKick)
        {
            _chargeFX.SetActive(false);
            _bombFX.SetActive(true);
            foreach (var item in _soccerFX)
            {
                item.SetActive(true);
            }
        }
        // A 1 s blend eases into the follow camera; RetryReSet sets 0 so the cut back is instant.
        _brain.m_DefaultBlend.m_Time = 1f;
        CameraSwitch(false);

        _socRig.transform.rotation = _arrowUIControl.GetRotate();

        _socRig.velocity = _kickVelicity;
        // Spin grows with the square of power, so doubling power gives four times the torque.
        _socRig.AddRelativeTorque(transform.right * Mathf.Pow(_power, 2));

        SphereCollider socSC = _socRig.GetComponent<SphereCollider>();
        // Chained assignment enables the collider and gravity together.
        _socRig.useGravity = socSC.enabled = true;

        AudioManager.instanse.Play(Sound.soccer_kick, 1f);
        if (_strongKick)
            AudioManager.instanse.Play(Sound.ball_kick_power, 1f);
        else
            AudioManager.instanse.Play(Sound.ball_kick, _power / GameManager.InGameData.maxPower);
        // Cleared after use, so a stale velocity cannot be applied to a later kick.
        _kickVelicity = Vector3.zero;
    }
    #endregion
    #region Camera : CameraSwitch

    private void CameraSwitch(bool start)
    {
        _startCamera.SetActive(start);
        _followCamera.SetActive(!start);
        Debug.Log("CameraSwitch:" + _followCamera.activeSelf + _startCamera.activeSelf);
    }
    #endregion

    private void Retry()
    {
        gameManagerRetry?.Invoke();
    }

    public void TimeOutKick()
    {
        // Sets both power and angle in one call, unlike the two-tap flow.
        _kick = true;
        if (GameManager.instance.PracticeOrNot || GameManager.instance.CurrentState == GameManager.State.WaitForRound)
        {
            AssignPower(_powerSliderControl.GetTimeOutPower_practice());
            AssignAngle(_arrowUIControl.GetTimeOutAngle_practice());
        }
        else
        {
            AssignPower(_powerSliderControl.GetTimeOutPower_official());
            AssignAngle(_arrowUIControl.GetTimeOutAngle_official());
        }
    }
    public void RetryReSet()
    {
        foreach (var item in _soccerFX)
        {
            item.SetActive(false);
        }

        _socRig.transform.position = _originPos;
        _socRig.transform.rotation = Quaternion.identity;
        _socRig.velocity = _socRig.angularVelocity = Vector3.zero;

        if (GameManager.instance.CurrentState == GameManager.State.Round2 || GameManager.instance.CurrentState == GameManager.State.Round3)
        {
            characterState.GetComponent<Animator>().Play("idle1");
            characterState.state = CharacterState.State.idle;
            // CancelInvoke drops any pending Retry, CharacterAnimate or KickAssignVelicity calls
            // on this component.
            CancelInvoke();
        }

        cameraRetry?.Invoke();
        chunkRetry?.Invoke();
        sliderRetry?.Invoke();
        _strongKick = _kick = _stopToRetry = _stayOnGround = _stopSoccer =
        _spawnCoin = _socRig.useGravity = _socRig.GetComponent<SphereCollider>().enabled = false;
        _angleID = _powerID = string.Empty;
        _socRig.GetComponent<SoccerCollision>().Retry();
        ScoreManager.StopGoal = false;
        ScoreManager.Score = _power = _angle = 0f;
        ScoreManager.Coin = 0;
        _brain.m_DefaultBlend.m_Time = 0f;

        CameraSwitch(true);
        Debug.Log("stop soccer2!");
    }

    #endregion

    #region CalculateLaunchVelocity

    private Vector3 CalculateLaunchVelocity(float angle)
    {
        Vector3 target;
        float height, gravity;
        // An integer range of -1 to 2 yields -1, 0 or 1, so the offset lies within ±10 and is zero
        // about a third of the time.
        float random = UnityEngine.Random.Range(0, 10f) * UnityEngine.Random.Range(-1, 2); //隨機給予一陣偏差
        float dropValue_angle = angle * Mathf.Sqrt(_power);
        // Example: power 50 with max 100 gives 25000; angle 10 subtracts 10 * √50 ≈ 70.7.
        float targetDistance = _power * 50000 / GameManager.InGameData.maxPower;
        float t = targetDistance - dropValue_angle + random;//目標距離
        // The target is kept at least 1 unit ahead of the ball and no farther than maxDistanceZ.
        float z = Mathf.Clamp(t, _socRig.transform.position.z + 1f, GameManager.InGameData.maxDistanceZ);

        // Apex height rises linearly with z and is capped at maxDistanceY.
        height = GameManager.InGameData.maxDistanceY / GameManager.InGameData.DistanceToMaxY * z;
        height = height >= GameManager.InGameData.maxDistanceY ? GameManager.InGameData.maxDistanceY : height;

        float dropX = _arrowUIControl.GetDropX(angle);

        target = new Vector3(dropX, _socRig.transform.position.y, z);

        Debug.Log("power:" + _power);
        Debug.Log("angle:" + angle);
        Debug.Log("height:" + height);
        Debug.Log("target:" + target);

        gravity = Physics.gravity.magnitude;

        // sqrt(2gh) reaches height h. Because target y equals ball y, the fall time equals the
        // rise time. With h 20 and g 9.81 the values are vy ≈ 19.8 and a total flight of ≈ 4.04 s,
        // so 100 units of z needs vz ≈ 24.8.
        float velocityY = Mathf.Sqrt(2 * gravity * height);
        float time_up = Mathf.Sqrt(2 * height / gravity);
        float time_down = Mathf.Sqrt(-2 * (target.y - _socRig.transform.position.y - height) / gravity);
        Vector3 direct_up = Vector3.up * velocityY;
        Vector3 vXZ = new Vector3(target.x - _socRig.transform.position.x, 0, target.z - _socRig.transform.position.z) / (time_up + time_down);

        Debug.Log(direct_up + vXZ);
        return direct_up + vXZ;
    }

    #endregion

    #region 踢飛
    /// <summary>
    /// Blinks the ball four times over 1.6 s, which fits inside the 3.4 s retry delay.
    /// </summary>
    IEnumerator OutScene()
    {
        StopCurrent(3.4f);
        for (int count = 0; count < 4; count++)
        {
            _socRig.GetComponent<MeshRenderer>().enabled = false;
            yield return new WaitForSeconds(0.1f);
            _socRig.GetComponent<MeshRenderer>().enabled = true;
            yield return new WaitForSeconds(0.3f);
        }
    }

    #endregion
}
