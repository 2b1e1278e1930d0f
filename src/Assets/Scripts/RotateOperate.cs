/*
 * Spins this object about the world Y axis while it is dragged with the mouse or the first touch.
 * Each frame it turns by the negative horizontal pointer movement since the previous frame.
 * OnMouseDown and OnMouseUp fire only when the object has a collider.
 */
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
        _originPos = PointerPosition();
    }

    private void OnMouseUp()
    {
        _drag = false;
        _originPos = Vector3.zero;
    }

    float GetDelta()
    {
        Vector3 delta = PointerPosition() - _originPos;
        // The origin moves to the current pointer position each frame, so each delta covers only
        // the last frame.
        _originPos = PointerPosition();
        return -delta.x;
    }

    // 沒有觸控時用滑鼠
    Vector2 PointerPosition()
    {
        return Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
    }
}
