using UnityEngine;

/// <summary>
/// Only looked up by _StageManager; it has no behaviour.
/// </summary>
public class ObjectRotate : MonoBehaviour
{
}
