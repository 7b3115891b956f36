/*
 * Forwards only the first touch each frame, as one of three events carrying its screen position.
 * Frames with no touch raise nothing.
 */
using SolroTix;
using UnityEngine;

/// <summary>
/// Raises the first touch's phases each frame with its position.
/// </summary>
public class TouchPanel : MonoBehaviour
{
    public MyUnityEvent<Vector2> OnTouchStart = new MyUnityEvent<Vector2>();
    public MyUnityEvent<Vector2> OnTouching = new MyUnityEvent<Vector2>();
    public MyUnityEvent<Vector2> OnTouchEnd = new MyUnityEvent<Vector2>();

    private void Update()
    {
        if (Input.touchCount == 0)
        {
            return;
        }
        Touch touch = Input.GetTouch(0);
        switch (touch.phase)
        {
            case TouchPhase.Began:
                OnTouchStart.Invoke(touch.position);
                break;
            case TouchPhase.Moved:
            // A finger held still raises OnTouching every frame as well, so listeners see the hold
            // continue.
            case TouchPhase.Stationary:
                OnTouching.Invoke(touch.position);
                break;
            case TouchPhase.Ended:
            // A cancelled touch is reported as an end, the same as a lifted finger.
            case TouchPhase.Canceled:
                OnTouchEnd.Invoke(touch.position);
                break;
        }
    }
}
