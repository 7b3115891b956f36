/*
 * Value type holding one snapshot of both stick axes and both triggers.
 */
using UnityEngine;

namespace GamepadInput
{
    public struct GamepadState
    {
        public Vector2 LeftStickAxis;
        public Vector2 rightStickAxis;
        public float LeftTrigger;
        public float RightTrigger;
    }
}
