using UnityEngine;

public class RotateOperate : MonoBehaviour
{
    private bool _drag;
    private Vector2 _originPos;

    private void Update()
    {
        if(!_drag)
        {
            return;
        }

        transform.Rotate(0, GetDelta(), 0, Space.World);
    }

    private void OnMouseDown()
    {
        _drag = true;
        _originPos = Input.GetTouch(0).position;
    }

    private void OnMouseUp()
    {
        _drag = false;
        _originPos = Vector3.zero;
    }

    float GetDelta()
    {
        Vector3 delta = Input.GetTouch(0).position - _originPos;
        _originPos = Input.GetTouch(0).position;
        return -delta.x;
    }
}
