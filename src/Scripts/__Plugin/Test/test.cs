/*
 * Pushes a Rigidbody sideways while the left mouse button is dragged and logs each push. Drag
 * writes the scaled mouse movement and the resulting velocity to Delta.txt under
 * Application.dataPath. Start opens that file for appending, and it is closed on quit or destroy.
 */
using System.IO;
using UnityEngine;

public class test : MonoBehaviour
{
    [SerializeField]
    private new Rigidbody rigidbody;

    [Range(0, 100)]
    [SerializeField]
    private float right;

    [Range(-100, 0)]
    [SerializeField]
    private float left;

    private bool _down;
    private Vector2 _mousePos;

    private string path;
    private StreamWriter streamWriter;

    private void Start()
    {
        path = Path.Combine(Application.dataPath, "Delta.txt");

        if (!File.Exists(path))
        {
            File.CreateText(path).Dispose();
        }

        streamWriter = File.AppendText(path);
    }

    private void Update()
    {
        // This runs before the button checks, so the press frame applies no force, while the
        // release frame still applies its last movement.
        Drag();

        if (Input.GetMouseButtonDown(0))
        {
            _down = true;
            _mousePos = Input.mousePosition;
        }

        if (Input.GetMouseButtonUp(0))
        {
            _down = false;
            _mousePos = Vector2.zero;
        }

        if (Input.GetMouseButtonUp(1))
        {
            rigidbody.AddForce(0, 0, 10000);
            Debug.Log("a");
        }
    }

    private void Drag()
    {
        if (!_down)
            return;

        // The delta is the previous x minus the current x, scaled by 50 and then negated in the
        // force: moving the mouse 2 pixels right gives a delta of -100 and a push of +100 on x.
        float delta = _mousePos.x - Input.mousePosition.x;

        delta *= 50;

        rigidbody.AddForce(-delta, 0, 0);

        streamWriter.WriteLine(string.Format("{0}\t\t{1}", delta, rigidbody.velocity));

        // Moving the anchor each call makes the force follow each frame's movement, not the total
        // distance from the press point.
        _mousePos = Input.mousePosition;
    }

    private void OnApplicationQuit()
    {
        streamWriter.Flush();
        streamWriter.Close();
    }

    private void OnDestroy()
    {
        if (streamWriter != null)
            streamWriter.Close();
    }
}
