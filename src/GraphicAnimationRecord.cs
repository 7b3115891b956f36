/*
 * Serializable data record holding a delay, an optional sprite or text, a color, and a duration
 * that defaults to 0.5.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[Serializable]
public class GraphicAnimationRecord
{
    public float Delay;
    [Tooltip("Only works if the game object has Image component")]
    public Sprite Sprite;
    [Tooltip("Only works if the game object has Text component")]
    public string Text;
    public Color Color;
    public float Duration = 0.5f;
}
