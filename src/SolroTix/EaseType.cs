/*
 * Names of easing curves: Linear, then In, Out and InOut forms of Quad, Cubic, Quart, Quint, Expo,
 * Back and Bounce.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolroTix
{
    public enum EaseType
    {
        Linear,
        InQuad, InCubic, InQuart, InQuint, InExpo, InBack, InBounce,
        OutQuad, OutCubic, OutQuart, OutQuint, OutExpo, OutBack, OutBounce,
        InOutQuad, InOutCubic, InOutQuart, InOutQuint, InOutExpo, InOutBack, InOutBounce
    }
}
