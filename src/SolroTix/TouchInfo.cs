/*
 * Touch phases: no touch, touch start, ongoing contact and release.
 */
using UnityEngine;

namespace SolroTix
{
    public enum TouchInfo
    {
        None,
        Began,
        Touching,
        Ended
    }
}
