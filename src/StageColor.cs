/*
 * Serializable color palette for one named stage, editable in the Unity Inspector, where each
 * header labels its field.
 */
using UnityEngine;
[System.Serializable]
public class StageColor
{
    public string name;

    [Header("上に出現するブロックの色、足りなければループする")]
    public Color[] higherBlockColors;

    [Header("プレイヤーが操作するブロックの色")]
    public Color lowerBlockColor;

    [Header("ブロックの接合面の色")]
    public Color cuttingSurfaceColor;

    [Header("ふちのライトの初期色")]
    public Color darkLightColor;

    [Header("ふちのライトが光ったときの色")]
    public Color shineLightColor;

    [Header("背景のグラデーション1")]
    public Color backGroundGradationColorHigh;

    [Header("背景のグラデーション2")]
    public Color backGroundGradationColorLow;

    [Header("ブロック自体が光るときの色")]
    public Color blightBlockColor;



}
