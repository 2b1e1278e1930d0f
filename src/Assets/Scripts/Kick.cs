/*
 * On release of the space key, launches the ball on an arc that peaks h above its start and lands
 * on target. Any collision puts the ball back at the world origin and freezes it.
 */
using UnityEngine;

public class Kick : MonoBehaviour
{
    public Rigidbody ball;
    public Transform target;

    public float h = 25;
    public float gravity = -18;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyUp(KeyCode.Space))
        {
            Launch();
        }
    }

    private void Launch()
    {
        // Physics.gravity is global, so this changes gravity for every rigidbody.
        Physics.gravity = Vector3.up * gravity;
        ball.useGravity = true;
        ball.velocity = CalculateLaunchVelocity();
        print(ball.velocity);
    }

    /// <summary>
    /// The vertical speed sqrt(-2gh) reaches height h. Flight time is the rise time sqrt(-2h/g)
    /// plus the fall time sqrt(2(dy-h)/g), and horizontal speed is the distance divided by that
    /// time. With g=-18, h=25, dy=0 and 10 units away: vy=30, time is 1.667+1.667=3.333, so vxz=3.
    /// This needs a negative gravity and dy no higher than h, or the square roots get negative
    /// input.
    /// </summary>
    Vector3 CalculateLaunchVelocity()
    {
        float displacementY = target.position.y - ball.position.y;
        Vector3 displacementXZ = new Vector3(target.position.x - ball.position.x, 0, target.position.z - ball.position.z);
        Vector3 velocityY = Vector3.up * Mathf.Sqrt(-2 * gravity * h);
        Vector3 velocityXZ = displacementXZ / (Mathf.Sqrt(-2 * h / gravity) + Mathf.Sqrt(2 * (displacementY - h) / gravity));

        return velocityY + velocityXZ;
    }

    private void OnCollisionEnter(Collision collision)
    {
        ball.transform.position = Vector3.zero;
        ball.velocity = Vector3.zero;
        ball.useGravity = false;
    }
}
