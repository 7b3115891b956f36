using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using HyperCasual;
using HyperCasual.StageSystem;
using HyperCasual.User;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests
{
    // Job 9: the home button opens the menu (Return icon, music dimmed) and goes back to play; the packs show
    // the free pack's level, an unbought pack's size and an opened reward pack's progress.
    [Fact]
    public void HomeButtonTogglesTheMenuAndDimsTheMusic()
    {
        using var t = new TestHost("MaxClearStageID=i:2\nTotalRewardWatched=i:3\n");
        var music = AudioManager.Instance.backgroundMusic;
        var filter = music.GetComponent<AudioLowPassFilter>();
        t.Run("tap HomeButton", "wait 0.5");
        Assert.Equal("ReturnIcon", SpriteOf("HomeButton"));
        Assert.Equal(1f, Alpha("HomeMenuCanvas"));
        Assert.True(filter.enabled);
        Assert.Equal(0.8f, music.Volume);
        Assert.Equal(("关卡2", "FlameOn", "RibbonFree"), Pack("NULL"));
        Assert.Equal(("3模块", "FlameOff", "RibbonNew"), Pack("FOODS"));
        Assert.Equal(("CLEAR 0/2", "FlameOn", "RibbonNew"), Pack("ANIMAL_01"));
        t.Run("tap HomeButton");
        Assert.Equal("HomeIcon", SpriteOf("HomeButton"));
        Assert.Equal(0f, Alpha("HomeMenuCanvas"));
        Assert.False(filter.enabled);
        Assert.Equal(1f, music.Volume);
    }

    // Rule: every branch of StageListManager.Init — a cleared bought pack shows the cleared ribbon whether
    // bought or not, a bought one shows its progress capped at its size, a locked reward pack its size, and a
    // pack with no node of its own takes the first node.
    [Fact]
    public void PackListShowsEachKindOfPack()
    {
        using var t = new TestHost("StageProgress_FOODS_FOODS=i:5\nTotalRewardWatched=i:2\n");
        var foods = TestHost.Find<StageSelectNode>("StageSelectNode_FOODS");
        var animals = TestHost.Find<StageSelectNode>("StageSelectNode_ANIMAL_01");
        Assert.Equal(("3模块", "FlameOff", "RibbonCleared"), Pack("FOODS"));
        Assert.False(foods.purchaseButton.activeSelf);
        Assert.True(foods.playButton.activeSelf);
        Assert.Equal(("2模块", "FlameOff", "RibbonNew"), Pack("ANIMAL_01"));
        Assert.False(animals.rewardButton.activeSelf);

        var list = TestHost.Find<StageListManager>("HomeMenuCanvas");
        var packs = StageObjectFactory.Instance.StageDataList;
        packs[1].iapStageData.IsPurchased = true;
        var extra = ScriptableObject.CreateInstance<StageData>();
        extra.iapStageData = new IAPStageData { stageName = "EXTRA", itemIAPID = UNITY_IAP_ID.SWEET_TREATS_01, isRewardStage = true, requiredRewardTimes = 1, ribbonType = RIBBON.New };
        extra.stageList.Add(new global::Stage());
        list.Init(new List<StageData>(packs) { extra });
        Assert.Equal(("CLEAR 3/3", "FlameOn", "RibbonCleared"), Pack("FOODS"));
        Assert.Equal(("CLEAR 0/1", "FlameOn", "RibbonNew"), Pack("NULL"));
    }

    // Rule: from stage selection the home button goes back to the menu at once, drops the list and leaves the
    // music as it is; the pack buttons only take taps while the menu shows.
    [Fact]
    public void HomeButtonFromStageSelectionReturnsToTheMenu()
    {
        using var t = new TestHost();
        Assert.Contains("not clickable", t.Run("tap Play_FOODS"));
        t.Run("tap HomeButton", "tap Play_FOODS");
        Assert.Equal(1f, Alpha("SelectStageCanvas"));
        Assert.Equal(0f, Alpha("HomeMenuCanvas"));
        Assert.Equal(3, StageNodes().Count);
        t.Run("tap HomeButton");
        Assert.Equal("ReturnIcon", SpriteOf("HomeButton"));
        Assert.Equal(1f, Alpha("HomeMenuCanvas"));
        Assert.Equal(0f, Alpha("SelectStageCanvas"));
        Assert.Empty(StageNodes());
        Assert.True(AudioManager.Instance.backgroundMusic.GetComponent<AudioLowPassFilter>().enabled);
        Assert.Equal(0.8f, AudioManager.Instance.backgroundMusic.Volume);
    }

    // Job 10: a pack's list has its title; a node plays its stage, a locked one does nothing.
    [Fact]
    public void StageNodePlaysItsStage()
    {
        using var t = new TestHost("StageProgress_FOODS_FOODS=i:1\n");
        t.Run("tap HomeButton", "tap Play_FOODS");
        Assert.Equal("美味食物", TestHost.Find<TextMeshProUGUI>("Title").text);
        Assert.Contains("not clickable", t.Run("tap StageNode(Clone) 3"));
        t.Run("wait 0.1");
        Assert.NotNull(EngineHost.Find("Stage_Tutorial(Clone)"));
        t.Run("tap StageNode(Clone) 2", "wait 0.1");
        Assert.Null(EngineHost.Find("Stage_Tutorial(Clone)"));
        Assert.NotNull(EngineHost.Find("Stage_Animals(Clone)"));
        Assert.Equal("2", TestHost.Find<TextMeshProUGUI>("LevelText").text);
    }

    // Rule: nodes before Progress are played, the one at Progress is current, later ones are locked; with
    // Progress at the end all are played; opening another list replaces the nodes.
    [Fact]
    public void StageNodesShowPlayedCurrentAndLocked()
    {
        using var t = new TestHost("StageProgress_FOODS_FOODS=i:1\nStageProgress_CUTE ANIMALS_ANIMAL_01=i:2\n");
        t.Run("tap HomeButton", "tap Play_FOODS");
        var nodes = StageNodes();
        Assert.Equal(new[] { "NodeOn", "NodeOff", "NodeOff" }, nodes.Select(n => n.transform.Find("Background").GetComponent<Image>().sprite.name));
        Assert.Equal(new[] { true, true, false }, nodes.Select(n => n.GetComponent<Button>().enabled));
        Assert.Equal(new[] { false, false, true }, nodes.Select(n => n.transform.Find("Icon").GetComponent<Image>().color == Color.black));
        Assert.Equal("Node/Stage_Pivot", nodes[2].GetComponent<Image>().sprite.name);
        t.Run("tap HomeButton", "tap Play_ANIMAL_01", "wait 0.1");
        nodes = StageNodes();
        Assert.Equal("萌系宠物", TestHost.Find<TextMeshProUGUI>("Title").text);
        Assert.Equal(2, nodes.Count);
        Assert.All(nodes, n => Assert.Equal("NodeOn", n.transform.Find("Background").GetComponent<Image>().sprite.name));
        Assert.All(nodes, n => Assert.True(n.GetComponent<Button>().enabled));
    }

    [Fact]
    public void Scratch()
    {
        using var t = new TestHost("MaxClearStageID=i:2\n");
        t.Run("tap StartButton", "swipe left", "wait 2", "swipe up", "wait 5");
        var low = EngineHost.Find("Low").transform;
        var body = low.GetComponent<Rigidbody>();
        Console.Error.WriteLine("SCRATCH cleared " + Stage().cleared + " rot " + low.rotation.eulerAngles + " body " + (body != null) + " cam " + Camera.main.transform.forward);
        t.Run("swipe right");
        Console.Error.WriteLine("SCRATCH after swipe rot " + low.rotation.eulerAngles + " w " + body.angularVelocity);
        t.Run("wait 0.5");
        Console.Error.WriteLine("SCRATCH after wait rot " + low.rotation.eulerAngles + " w " + body.angularVelocity);
        t.Run("touch");
        Console.Error.WriteLine("SCRATCH after touch rot " + low.rotation.eulerAngles + " w " + body.angularVelocity);
        var before = low.rotation;
        t.Run("twist 45");
        Console.Error.WriteLine("SCRATCH after twist rot " + low.rotation.eulerAngles + " angle " + Quaternion.Angle(before, low.rotation) + " exp " + Quaternion.Angle(Quaternion.AngleAxis(45, Camera.main.transform.forward) * before, low.rotation));
    }

    // ---- helpers ----

    static string SpriteOf(string name) => TestHost.Find<Image>(name).sprite.name;

    static float Alpha(string canvas) => TestHost.Find<CanvasGroup>(canvas).alpha;

    // Text, flame and ribbon of a pack's node on the home menu.
    static (string, string, string) Pack(string iapId)
    {
        var node = TestHost.Find<StageSelectNode>("StageSelectNode_" + iapId);
        return (node.levelText.text, node.flame.sprite.name, node.ribbon.sprite.name);
    }

    static List<GameObject> StageNodes() =>
        EngineHost.SceneObjects().Where(o => o.name == "StageNode(Clone)" && o.activeInHierarchy).ToList();

    static _StageManager Stage() => Object.FindObjectOfType<_StageManager>();

    static void ResetAdFlags()
    {
        AdManagerASC.FauilAddCountCall = AdManagerASC.FauilContinueGameCall = AdManagerASC.FauilNewColorCarCall = false;
    }

    // Plays the current stage to its clear with the auto-join.
    static void AutoClear(TestHost t)
    {
        t.Run("tap StartButton", "call Game.Game.StartAutoGacchanko", "wait 8");
        Assert.True(Stage().cleared);
    }
}
