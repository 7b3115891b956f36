/*
 * Pairs a stage's prefab with the sprites for its menu node.
 */
using System;
using UnityEngine;

[Serializable]
public class Stage
{
    public GameObject stagePrefab;
    // ステージ選択画面のノードの背景とクリアアイコン
    public Sprite backGroundSprite;
    public Sprite clearedIcon;
}
