/*
 * Holds the camera at a fixed offset from the ball once a kick starts, and returns it to its
 * starting pose on retry. Start waits each frame until GameManager and its SoccerKick exist. It
 * then records the offset and starting pose, subscribes to the kick and retry events, and
 * deactivates the camera object, so something else must reactivate it before Update runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using static GameManager;

public class CameraFollow : MonoBehaviour
{
    public bool follow;
    public float lerp = 10;

    private Vector3 _distanse;
    private Vector3 _originPos;
    private Quaternion _originQua;
    private Rigidbody _socRig;
    private float _deltaY;
    private float _deltaX;
    private GameObject _soccer;

    IEnumerator Start()
    {
        while(GameManager.instance == null || GameManager.instance.SoccerKick == null)
        {
            yield return null;
        }
        _soccer = GameManager.instance.SoccerKick.Soccer.gameObject;
        GameManager.instance.SoccerKick.GetComponent<SoccerKick>().cameraRetry += Retry;
        GameManager.instance.SoccerKick.GetComponent<SoccerKick>().KickClickAction += FolowStart;
        // The ball-to-camera offset is captured once here and reused every frame while following.
        _distanse = transform.position - _soccer.transform.position;
        _originPos = transform.position;
        _originQua = transform.rotation;
        _deltaY = _distanse.y;
        _deltaX = _distanse.x;
        _socRig = _soccer.GetComponent<Rigidbody>();
        gameObject.SetActive(false);
    }

    void Update()
    {
        if(!follow)
        {
            return;
        }


        float _deltaY = _socRig.velocity.y;
        float delaX = transform.position.x - _soccer.transform.position.x;

        // Position snaps straight to the ball plus the recorded offset with no smoothing. Only the
        // rotation eases, toward a fixed 17-degree downward tilt.
        Vector3 targetPos = _soccer.transform.position + _distanse;

        Quaternion targetRota = Quaternion.Euler(17, 0, 0);

        transform.rotation = Quaternion.Lerp(transform.rotation, targetRota, lerp * Time.deltaTime);
        
        transform.position = targetPos;
    }

    void FolowStart()
    {
        follow = true;
    }

    void Retry()
    {
        // Restores the pose captured in Start, and following stays off until the next kick event.
        transform.position = _originPos;
        transform.rotation = _originQua;
        follow = false;
        Debug.Log("stop soccer3!");
    }
}
