/*
 * Draws a trail of numberLinePoint points behind the soccer ball in a LineRenderer. On the first
 * pass ShootLinePoint0 fills the buffer slot by slot. After that, each call shifts the buffer and
 * redraws it newest first. When the ball's SoccerKick.Kick is false, all points are zeroed once.
 * Start must run before the method because it creates the buffer and sizes the renderer.
 */
using UnityEngine;

public class ShootLine : MonoBehaviour
{
    public Transform soccer;
    public int numberLinePoint = 10;

    private LineRenderer _lineRenderer;
    private int _frame;
    private int _recordCount;
    private Vector3[] _recordPositions;
    private bool _recordFirstFinish;
    /// <summary>
    /// This is true once the line has been zeroed, so zeroing runs once per stop. It is cleared
    /// again by the full-buffer branch.
    /// </summary>
    private bool _cleaLine;

    // Start is called before the first frame update
    void Start()
    {
        _lineRenderer = GetComponent<LineRenderer>();
        _lineRenderer.positionCount = numberLinePoint;
        _recordPositions = new Vector3[numberLinePoint];
    }

    private void Update()
    {
    }

    private void ShootLinePoint0(Vector3 soccerPos)
    {
        if (!soccer.GetComponent<SoccerKick>().Kick)
        {
            if (!_cleaLine)
            {
                _cleaLine = true;
                for (int i = 0; i < _lineRenderer.positionCount; i++)
                {
                    _lineRenderer.SetPosition(i, Vector3.zero);
                }
            }
            return;
        }

        if (!_recordFirstFinish)
        {
            // With 10 points, calls 1 to 10 write slots 0 to 9. Call 11 writes slot 0 again, sets
            // the flag and leaves the count at 1. Later calls take the shifting branch.
            if (_recordCount >= numberLinePoint)
            {
                _recordCount = 0;
                _recordFirstFinish = true;
                _recordPositions[_recordCount] = soccerPos;
                _lineRenderer.SetPosition(_recordCount, soccerPos);
            }
            else
            {
                _recordPositions[_recordCount] = soccerPos;
                _lineRenderer.SetPosition(_recordCount, soccerPos);
            }
            _recordCount++;

        }
        else
        {
            Vector3 newest = soccerPos;

            // Shifting drops the oldest position at index 0 and frees the last slot for the
            // newest.
            for (int i = 0; i < _recordPositions.Length - 1; i++)
            {
                _recordPositions[i] = _recordPositions[i + 1];
            }
            _recordPositions[_recordPositions.Length - 1] = newest;

            // The order is reversed so that renderer point 0 is the newest position.
            for (int i = _recordPositions.Length - 1, j = 0; i >= 0; i--, j++)
            {
                _lineRenderer.SetPosition(j, _recordPositions[i]);
            }
            _cleaLine = false;
        }

        // Point 0 is always pinned to the current ball position, in both branches.
        _lineRenderer.SetPosition(0, soccerPos);
    }
}
