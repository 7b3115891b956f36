using UnityEngine;

/// <summary>
/// Added to a stage's Low object. After InvokeIt (at the clear) the finished model answers touch: a touch stops its
/// spin, a drag turns it, a flick spins it on (slowed by angular drag), a two-finger twist turns it about the view axis.
/// Before InvokeIt every handler does nothing.
/// </summary>
public class ObjectRotateWithRigidbody : MonoBehaviour
{
    public GameObject LowObject { get; set; }

    [SerializeField] private float degreesPerPixel = 0.3f;
    [SerializeField] private float torquePerPixel = 0.1f;
    [SerializeField] private float angularDrag = 2f;

    private bool invoked;
    private Rigidbody rigidBody;
    private Vector2 lastTouchPosition;
    private bool hasLastTouch;

    private Transform Target
    {
        get { return LowObject != null ? LowObject.transform : transform; }
    }

    public void InvokeIt()
    {
        rigidBody = Target.GetComponent<Rigidbody>();
        if (rigidBody == null)
        {
            rigidBody = Target.gameObject.AddComponent<Rigidbody>();
        }
        rigidBody.useGravity = false;
        rigidBody.angularDrag = angularDrag;
        invoked = true;
    }

    public void GrabBlockAndStopIt(Vector2 touchPosition)
    {
        if (!invoked)
        {
            return;
        }
        rigidBody.angularVelocity = Vector3.zero;
        lastTouchPosition = touchPosition;
        hasLastTouch = true;
    }

    public void GrabBlockAndRotateIt(Vector2 touchPosition)
    {
        if (!invoked)
        {
            return;
        }
        if (hasLastTouch)
        {
            Vector2 delta = touchPosition - lastTouchPosition;
            // Right drag turns the front to the right, up drag turns it up, as the swipes do.
            Target.Rotate(ViewUp, -delta.x * degreesPerPixel, Space.World);
            Target.Rotate(ViewRight, delta.y * degreesPerPixel, Space.World);
        }
        lastTouchPosition = touchPosition;
        hasLastTouch = true;
    }

    public void AddTorqueForceWithModeImpulse(Vector2 flickDelta)
    {
        if (!invoked)
        {
            return;
        }
        hasLastTouch = false;
        Vector3 torque = (ViewUp * -flickDelta.x + ViewRight * flickDelta.y) * torquePerPixel;
        rigidBody.AddTorque(torque, ForceMode.Impulse);
    }

    public void SpinObject(float angle)
    {
        if (!invoked)
        {
            return;
        }
        // A counter-clockwise twist on screen turns the model counter-clockwise as seen.
        Target.Rotate(ViewForward, angle, Space.World);
    }

    private Vector3 ViewUp
    {
        get { return Camera.main != null ? Camera.main.transform.up : Vector3.up; }
    }

    private Vector3 ViewRight
    {
        get { return Camera.main != null ? Camera.main.transform.right : Vector3.right; }
    }

    private Vector3 ViewForward
    {
        get { return Camera.main != null ? Camera.main.transform.forward : Vector3.forward; }
    }
}
