using UnityEngine;

/// <summary>
/// Only held by Game; it has no behaviour.
/// </summary>
public class SkipButtonAnimation : MonoBehaviour
{
}
