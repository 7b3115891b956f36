using HyperCasual;
using UnityEngine;

/// <summary>
/// Holds no behaviour of its own.
/// </summary>
public class StageMovementManager : MonoBehaviour {

    void Start () {
    }

    // Update is called once per frame
    void Update () {
    }
}
