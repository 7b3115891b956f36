/*
 * Shared enums and structs used across the game: audio clip names with volume and pitch, camera
 * modes, emitter tags, background styles, arrow directions, ribbon and game states, video reward
 * events, purchase IDs and named random-stage prefabs.
 */
using System;
using UnityEngine;

public struct AudioTest {
    public AudioName name;
    /// <summary>
    /// The Range attribute limits the Inspector slider to 0 through 1.
    /// </summary>
    [Range(0f, 1f)]
    public float volume;
    [SerializeField]
    public float pitch;
}

public enum CameraMode {
    MAINCAMERA, UPANGLECAMERA
}
public enum EmitterTagEnum {
    One, Two, Three
}
public enum BackGround
{
    Dot,//点フィーバー
    Naname//斜め背景
}

public enum Arrow
{
    UPARROW, //UP
    DOWNARROW,//DOWN
    RIGHTARROW,//RIGHT
    LEFTARROW,//LEFT
    ANY//不問
}


public enum RIBBON
{
    Free,
    None,
    New
}

public enum GameState
{
    Game,
    Home,
    SelectStage
}

public enum VideoEvent
{
    None,
    AddCount,   //カウント追加
    ContinueGame,  //続けて遊ぶ
    NewColorCar  //ビデオ見たら新の車色
}

public enum UNITY_IAP_ID
{
    /// <summary>
    /// NULL is the first member, so it is the default value of any UNITY_IAP_ID field.
    /// </summary>
    NULL,
    ANIMAL_01,
    ANIMAL_02,
    ANIMAL_03,
    SWEET_TREATS_01,
    FOODS
}


public enum AudioName
{
    ButtonPositive,
    Kiin,
    Explosion,
    BattleStart,
    PhraseWin,
    PhraseLose,
    SpeechBubble,
    Collect,
    Dokosho,
    Kokoro,
    Defeat,
    Gong,
    Success,
    BGMGamePlay,
    Pop,
    BGMTitle
}




[System.Serializable]
public struct RandomStage
{
    public string name;
    public GameObject randomStagePrefab;
}
