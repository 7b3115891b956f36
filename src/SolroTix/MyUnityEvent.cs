/*
 * Serializable UnityEvent types, taking no argument or one argument of type T.
 */
using System;
using UnityEngine.Events;

namespace SolroTix
{
    [Serializable]
    public class MyUnityEvent : UnityEvent
    {
    }

    [Serializable]
    public class MyUnityEvent<T> : UnityEvent<T>
    {
    }
}
