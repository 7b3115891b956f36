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
    // The home button opens the menu (Return icon, music dimmed) and goes back to play; the packs show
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

    // Every branch of StageListManager.Init — a cleared bought pack shows the cleared ribbon whether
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

    // From stage selection the home button goes back to the menu at once, drops the list and leaves the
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

    // A pack's list has its title; a node plays its stage, a locked one does nothing.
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

    // Nodes before Progress are played, the one at Progress is current, later ones are locked; with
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

    // After the clear the finished model answers touch: a held drag turns it, a flick spins it on and
    // slows down, a touch stops it, a twist turns it about the view axis.
    [Fact]
    public void FinishedModelSpinsUnderTouch()
    {
        using var t = new TestHost("MaxClearStageID=i:2\n");
        t.Run("tap StartButton", "swipe left", "wait 2", "swipe up", "wait 5");
        Assert.True(Stage().cleared);
        var low = EngineHost.Find("Low").transform;
        var body = low.GetComponent<Rigidbody>();
        var start = low.rotation;
        t.Run("swipe right 0.3");
        // 0.3° a pixel: the 150 px drag and the held finger's drift of about 7 px.
        float turned = Quaternion.Angle(start, low.rotation);
        Assert.InRange(turned, 46f, 48f);
        Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(0f, -turned, 0f) * start, low.rotation), 1);
        Assert.True(body.angularVelocity.magnitude < 0.1f);
        t.Run("swipe right");
        float spin = body.angularVelocity.magnitude;
        Assert.True(body.angularVelocity.y < -1f);
        var turning = low.rotation;
        t.Run("wait 0.5");
        Assert.InRange(body.angularVelocity.magnitude, 0.1f, spin * 0.6f);
        Assert.True(Quaternion.Angle(turning, low.rotation) > 20f);
        t.Run("touch");
        Assert.Equal(Vector3.zero, body.angularVelocity);
        var still = low.rotation;
        t.Run("wait 0.5");
        Assert.Equal(0f, Quaternion.Angle(still, low.rotation), 2);
        t.Run("twist 45");
        Assert.Equal(0f, Quaternion.Angle(Quaternion.AngleAxis(45f, Camera.main.transform.forward) * still, low.rotation), 1);
    }

    // The auto-join turns and joins every piece of a two-piece stage without a swipe.
    [Fact]
    public void AutoJoinClearsATwoPieceStage()
    {
        using var t = new TestHost("MaxClearStageID=i:2\n");
        t.Run("tap StartButton", "call Game.Game.StartAutoGacchanko", "wait 1.8");
        Assert.Equal(1, Stage().CurrentNum);
        Assert.False(Stage().cleared);
        t.Run("wait 4");
        Assert.True(Stage().cleared);
        Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(90f, 0f, 0f) * Quaternion.Euler(0f, 90f, 0f), Stage().MoveObject.transform.rotation), 1);
        Assert.Equal("3", File.ReadAllLines(t.PrefsFile).Single(l => l.StartsWith("MaxClearStageID=")).Substring("MaxClearStageID=i:".Length));
    }

    // A rewarded video reports its result; an interstitial follows 0.8 s after it is asked for and not
    // when none is ready; a closed clock opens at the next 10 s poll once a video is ready; More Games is
    // hidden off channel 1007.
    [Fact]
    public void AdsRewardInterstitialAndClock()
    {
        ResetAdFlags();
        using var t = new TestHost();
        t.Run("call AdManagerASC.AdManagerASC.ShowVideoEvent AddCount");
        Assert.True(AdManagerASC.FauilAddCountCall);
        Assert.Contains("[ad] ShowReward", t.Output);

        t.Run("call SdkSystem.SdkSystem.ShowInters", "wait 0.6");
        Assert.DoesNotContain("[ad] ShowInters", t.Output);
        t.Run("wait 0.3");
        Assert.Contains("[ad] ShowInters", t.Output);
        Environment.SetEnvironmentVariable("AD_INTERS", "0");
        t.Run("call SdkSystem.SdkSystem.ShowInters", "wait 1");
        Assert.Single(t.Output.Split('\n'), l => l == "[ad] ShowInters");

        Environment.SetEnvironmentVariable("AD_VIDEO", "0");
        t.Run("call AdManagerASC.AdManagerASC.succeedClock false", "wait 10.1");
        Assert.False(AdManagerASC.Instance.succeedClock);
        Environment.SetEnvironmentVariable("AD_VIDEO", null);
        t.Run("wait 10.1");
        Assert.True(AdManagerASC.Instance.succeedClock);
        Assert.Contains("no button MoreGame", t.Run("tap MoreGame"));
    }

    // On channel 1007 More Games shows and opens the SDK's list; Escape exits only where supported.
    [Fact]
    public void AdsMoreGamesAndEscapeOnChannel1007()
    {
        using var t = new TestHost(launch: false);
        Environment.SetEnvironmentVariable("AD_CHANNEL", "1007");
        Environment.SetEnvironmentVariable("AD_EXIT", "0");
        t.Host.Launch();
        Assert.Contains("tapped MoreGame", t.Run("tap MoreGame"));
        Assert.Contains("[ad] OpenMoreGame", t.Output);
        t.Run("key Escape");
        Assert.False(EngineHost.QuitRequested);
        Environment.SetEnvironmentVariable("AD_EXIT", null);
        Assert.Equal("quit\n", t.Run("key Escape"));
        Assert.Contains("[ad] Exit", t.Output);
    }

    // Each video event writes its own flag (None shows nothing); with no video ready the tip says so and
    // no reward comes.
    [Fact]
    public void RewardedVideoFlagsAndNoVideoTip()
    {
        ResetAdFlags();
        using var t = new TestHost();
        t.Run("call AdManagerASC.AdManagerASC.ShowVideoEvent ContinueGame");
        Assert.True(AdManagerASC.FauilContinueGameCall);
        Assert.False(AdManagerASC.FauilNewColorCarCall);
        t.Run("call AdManagerASC.AdManagerASC.ShowVideoEvent NewColorCar", "call AdManagerASC.AdManagerASC.ShowVideoEvent None");
        Assert.True(AdManagerASC.FauilNewColorCarCall);
        Assert.False(AdManagerASC.FauilAddCountCall);
        Assert.Equal(2, t.Output.Split('\n').Count(l => l == "[ad] ShowReward"));

        Environment.SetEnvironmentVariable("AD_VIDEO", "0");
        t.Run("call AdManagerASC.AdManagerASC.ShowVideoEvent AddCount");
        Assert.False(AdManagerASC.FauilAddCountCall);
        Assert.Equal(2, t.Output.Split('\n').Count(l => l == "[ad] ShowReward"));
        Assert.Equal("暂无视频", TestHost.Find<Text>("TispText").text);
        Assert.True(TestHost.Find<Animation>("TispWin").isPlaying);
    }

    // On an ad pack the clear screen offers the ad button when the stage is the newest (Progress 0 or
    // Progress == index) and the plain one on a replay; with the clock closed Next shows the tip for 2 s and
    // stays; with it open Next unlocks the next stage and plays it.
    [Fact]
    public void AdStageClearScreen()
    {
        using var t = new TestHost();
        t.Run("tap HomeButton", "tap Play_FOODS", "tap StageNode(Clone) 1", "wait 0.1");
        AutoClear(t);
        Assert.Equal("AdNextButton", SpriteOf("NextButton"));
        var stage = EngineHost.Find("Stage_A(Clone)");
        var tip = EngineHost.Find("NoAdTip");
        t.Run("call AdManagerASC.AdManagerASC.succeedClock false", "tap NextButton", "wait 1.9");
        Assert.True(tip.activeSelf);
        t.Run("wait 0.2");
        Assert.False(tip.activeSelf);
        Assert.True(stage != null);

        t.Run("call AdManagerASC.AdManagerASC.succeedClock true", "tap NextButton", "wait 0.1");
        Assert.True(stage == null);
        Assert.NotNull(EngineHost.Find("Stage_Animals(Clone)"));
        Assert.Contains("StageProgress_FOODS_FOODS=i:1", File.ReadAllText(t.PrefsFile));
        AutoClear(t);
        Assert.Equal("AdNextButton", SpriteOf("NextButton"));

        t.Run("tap HomeButton", "tap Play_FOODS", "tap StageNode(Clone) 1", "wait 0.1");
        AutoClear(t);
        Assert.Equal("NextButton", SpriteOf("NextButton"));
        t.Run("tap NextButton", "wait 0.1");
        Assert.NotNull(EngineHost.Find("Stage_Animals(Clone)"));
        Assert.Equal(1, Scenes.FoodsPack.iapStageData.Progress);
    }

    // The earlier level menu makes a button per reached level (up to MaxClearStageID + 1); a button
    // starts its level's stage and the clear stops play and saves it.
    [Fact]
    public void LevelMenuStartsAndSavesALevel()
    {
        using var t = new TestHost();
        var prefab = EngineHost.BuildPrefab(() =>
        {
            var go = new GameObject("LevelButton", typeof(RectTransform));
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            go.AddComponent<LevelButton>();
            new GameObject("Label", typeof(RectTransform)).transform.SetParent(go.transform, false);
            go.transform.GetChild(0).gameObject.AddComponent<TextMeshProUGUI>();
            return go;
        });
        CanvasGroup Group(string name) => new GameObject(name).AddComponent<CanvasGroup>();
        var menu = Group("LevelMenu");
        var content = new GameObject("Content").transform;
        content.SetParent(menu.transform, false);
        var play = Group("LevelPlay");
        var clear = Group("LevelClear");
        var light = new GameObject("LevelLight");
        var manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.Set("clearLightTransform", light.transform).Set("clearCanvas", clear).Set("mainMenuCanvas", menu).Set("gamePlayCanvas", play)
            .Set("clearEffect", new GameObject("LevelEffect")).Set("particleSystem", new GameObject("P1").AddComponent<ParticleSystem>())
            .Set("stageClearParticle", new GameObject("P2").AddComponent<ParticleSystem>()).Set("levelButtonPrefab", prefab)
            .Set("stageData", Scenes.FreePack).Set("content", content);
        EngineHost.Step();
        Assert.Equal(new[] { "1", "2" }, content.Cast<Transform>().Select(b => b.GetComponentInChildren<TextMeshProUGUI>().text));
        Assert.False(light.activeSelf);

        Assert.Contains("tapped", t.Run("tap LevelButton(Clone) 2"));
        Assert.Equal("Stage_Animals(Clone)", manager.StageManager.transform.parent.name);
        Assert.Equal((0f, 1f), (menu.alpha, play.alpha));
        manager.GameClear();
        Assert.True(manager.StageManager.cleared);
        Assert.False(manager.StageManager.playing);
        Assert.True(light.activeSelf);
        Assert.Equal(1f, clear.alpha);
        Assert.Contains("MaxClearStageID=i:1", File.ReadAllText(t.PrefsFile));
    }

    // A skin names itself part/object ("NULL" once the object is destroyed) and describes its
    // achievement.
    [Fact]
    public void SkinNamesItselfAndDescribesItsAchievement()
    {
        using var t = new TestHost(launch: false);
        var cap = new GameObject("Cap");
        var achievement = ScriptableObject.CreateInstance<AchievementBase>();
        achievement.requiredClearStage = 5;
        var skin = new Skin { Obj = cap, Achievement = achievement };
        skin.SetFullName("Hat");
        Assert.Equal("Hat/Cap", skin.FullName);
        Assert.Equal("Hat", Skin.GetPart(skin.FullName));
        Assert.Equal("Clear level 5", skin.GetAchievementText());
        Assert.Equal("", new Skin().GetAchievementText());
        Object.Destroy(cap);
        EngineHost.Step();
        skin.SetFullName("Hat");
        Assert.Equal("Hat/NULL", skin.FullName);
    }

    // A skin without an achievement is always available and new until used; one with an achievement is
    // locked (and never new) until the free pack reaches its level.
    [Fact]
    public void SkinAvailability()
    {
        using var t = new TestHost("MaxClearStageID=i:2\n", launch: false);
        var basic = new Skin();
        Assert.True(basic.IsDefault() && basic.IsAvailable() && basic.IsNew());
        basic.IsUsed = true;
        Assert.False(basic.IsNew());
        var achievement = ScriptableObject.CreateInstance<AchievementBase>();
        achievement.requiredClearStage = 3;
        var earned = new Skin { Achievement = achievement };
        Assert.False(earned.IsDefault() || earned.IsAvailable() || earned.IsNew());
        StageScoreManager.Default.Success(3, 1, 1);
        Assert.True(earned.IsAvailable() && earned.IsNew());
        earned.IsUsed = true;
        Assert.False(earned.IsNew());
    }

    // The light fades out over its life and goes, the pitch is varied within its percentage, the
    // rotators turn by degrees per second in their own or in world space.
    [Fact]
    public void TimedEffectsFadeVaryAndTurn()
    {
        using var t = new TestHost(launch: false);
        UnityEngine.Random.InitState(5);
        var flash = new GameObject("Flash");
        var light = flash.AddComponent<Light>();
        light.intensity = 2f;
        flash.AddComponent<EpicToonFX.ETFXLightFade>().life = 1f;
        var sound = new GameObject("Sound").AddComponent<AudioSource>();
        sound.pitch = 2f;
        sound.gameObject.AddComponent<EpicToonFX.ETFXPitchRandomizer>();
        var tilt = Quaternion.Euler(90f, 0f, 0f);
        EpicToonFX.ETFXRotation Rotator(EpicToonFX.ETFXRotation.spaceEnum space)
        {
            var go = new GameObject("Rotator");
            go.transform.rotation = tilt;
            var r = go.AddComponent<EpicToonFX.ETFXRotation>();
            r.rotateVector = new Vector3(0f, 90f, 0f);
            r.rotateSpace = space;
            return r;
        }
        var world = Rotator(EpicToonFX.ETFXRotation.spaceEnum.World).transform;
        var local = Rotator(EpicToonFX.ETFXRotation.spaceEnum.Local).transform;
        EngineHost.Step(30);
        Assert.Equal(1f, light.intensity, 3);
        Assert.InRange(sound.pitch, 1.8f, 2.2f);
        Assert.NotEqual(2f, sound.pitch);
        Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(0f, 45f, 0f) * tilt, world.rotation), 1);
        Assert.Equal(0f, Quaternion.Angle(tilt * Quaternion.Euler(0f, 45f, 0f), local.rotation), 1);
        EngineHost.Step(31);
        Assert.True(flash.GetComponent<Light>() == null);
    }

    // The block lights: the line glows from dark to shiny and back; the block surface pulses in the
    // bright colour's hue up to 0.8 brightness and fades to dark.
    [Fact]
    public void EmissionControllerLightsTheBlock()
    {
        using var t = new TestHost(launch: false);
        var block = new GameObject("Block");
        var renderer = block.AddComponent<MeshRenderer>();
        renderer.sharedMaterials = new[] { new Material("out_color"), new Material("line") };
        renderer.sharedMaterials[0].SetColor("_Color", Color.red);
        var emission = block.AddComponent<EmissionController>();
        Material surface = renderer.materials[0], line = renderer.materials[1];
        Color dark = new Color(0.1f, 0f, 0f), shiny = new Color(0f, 1f, 0f), bright = new Color(0f, 0f, 1f);
        emission.InitializeLightColors(dark, shiny, bright);
        Assert.True(line.IsKeywordEnabled("_EMISSION"));
        AssertColor(dark, line.GetColor("_EmissionColor"));
        emission.TurnOnTheLight();
        EngineHost.StepSeconds(1.05f);
        AssertColor(shiny, line.GetColor("_EmissionColor"));
        emission.TurnOffTheLight();
        EngineHost.StepSeconds(1.75f);
        AssertColor(dark, line.GetColor("_EmissionColor"));

        Assert.False(surface.IsKeywordEnabled("_EMISSION"));
        emission.AttractReadyTurnOnColor();
        EngineHost.StepSeconds(0.15f);
        Assert.True(surface.IsKeywordEnabled("_EMISSION"));
        AssertColor(new Color(0f, 0f, 0.8f), surface.GetColor("_EmissionColor"));
        emission.AttractNotReadyTurnOffColor();
        EngineHost.StepSeconds(0.45f);
        AssertColor(Color.black, surface.GetColor("_EmissionColor"));
    }

    // UI pieces: the no-ads image hides and comes back keeping its colour; a stage button shows its
    // number (tappable) until cleared, then its picture, and a disabled one ignores taps; the hand guide slides
    // and fades in along its arrow in a loop, lights only the arrow asked for and ends hidden at its start.
    // (TispWin is checked by RewardedVideoFlagsAndNoVideoTip.)
    [Fact]
    public void UiPiecesShowWhatTheyAreTold()
    {
        using var t = new TestHost("MaxClearStageID=i:2\n");
        var noAds = TestHost.Find<Image>("NoAdsImage");
        noAds.color = new Color(0.5f, 0.4f, 0.3f, 1f);
        GamePlayCanvas.Instance.OnSuggestNoAds();
        AssertColor(new Color(0.5f, 0.4f, 0.3f, 0f), noAds.color);
        GamePlayCanvas.Instance.OnSuggestNoAdsFinish();
        AssertColor(new Color(0.5f, 0.4f, 0.3f, 1f), noAds.color);

        int taps = 0;
        var init = typeof(StageButton).GetMethod("Init", BindingFlags.Instance | BindingFlags.NonPublic);
        (Text, Image) StageButton(string name, bool cleared, bool disabled)
        {
            var go = new GameObject(name, typeof(RectTransform));
            var text = new GameObject("Number", typeof(RectTransform)).AddComponent<Text>();
            var image = new GameObject("Picture", typeof(RectTransform)).AddComponent<Image>();
            text.transform.SetParent(go.transform, false);
            image.transform.SetParent(go.transform, false);
            var button = go.AddComponent<StageButton>().Set("numberText", text).Set("displayImage", image).Set("button", go.AddComponent<Button>());
            init.Invoke(button, new object[] { "7", Scenes.Blank("Answer"), (Action)(() => taps++), cleared, disabled });
            return (text, image);
        }
        var (openText, openImage) = StageButton("OpenStage", false, false);
        var (clearedText, clearedImage) = StageButton("ClearedStage", true, true);
        Assert.True(openText.enabled && openText.text == "7" && !openImage.enabled);
        Assert.True(clearedImage.enabled && clearedImage.sprite.name == "Answer" && !clearedText.enabled);
        t.Run("tap OpenStage", "tap ClearedStage");
        Assert.Equal(1, taps);

        var hand = TestHost.Find<HandAnimation>("TutorialCanvas");
        var handRect = TestHost.Find<RectTransform>("Hand");
        var handImage = TestHost.Find<Image>("HandImage");
        hand.StartAnimationLoopWithSequence(Arrow.UPARROW);
        Assert.Equal(new Vector2(0f, -500f), handRect.anchoredPosition);
        EngineHost.StepSeconds(0.65f);
        Assert.InRange(handRect.anchoredPosition.y, -100f, 199f);
        Assert.Equal(1f, handImage.color.a, 2);
        EngineHost.StepSeconds(1.05f);
        Assert.InRange(handRect.anchoredPosition.y, -500f, -350f);
        hand.ActivateArrow(Arrow.LEFTARROW);
        EngineHost.StepSeconds(0.55f);
        Assert.Equal(new[] { 1f, 0f, 0f, 0f }, new[] { "LeftArrow", "UpArrow", "DownArrow", "RightArrow" }.Select(n => TestHost.Find<Image>(n).color.a));
        hand.EndAnimationWithFadeOut();
        EngineHost.StepSeconds(1f);
        Assert.Equal(new Vector2(0f, -500f), handRect.anchoredPosition);
        Assert.Equal(0f, handImage.color.a);
    }

    // The wait goes on through other swipes and ends on a down swipe.
    [Fact]
    public void DownSwipeEndsTheWait()
    {
        using var t = new TestHost("MaxClearStageID=i:2\n");
        var state = new DownSwipeWaitState();
        var game = TestHost.Find<Game>("Game");
        bool done = false;
        IEnumerator Wait()
        {
            yield return game.StartCoroutine(state.WaitForSwipe());
            done = true;
        }
        game.StartCoroutine(Wait());
        t.Run("tap StartButton", "wait 0.5", "swipe left");
        Assert.False(done || state.Activated);
        t.Run("swipe down");
        Assert.True(done);
    }

    // AndroidUtil reaches a Java class's static method (and its typed result) through AndroidJavaClass, building
    // no instance.
    [Fact]
    public void AndroidUtilCallsAJavaStaticMethod()
    {
        using var t = new TestHost(launch: false);
        var util = typeof(Game).Assembly.GetType("EasyMobile.Internal.AndroidUtil", true);
        var methods = util.GetMethods(BindingFlags.Static | BindingFlags.NonPublic).Where(m => m.Name == "CallJavaStaticMethod").ToList();
        methods.Single(m => !m.IsGenericMethod).Invoke(null, new object[] { "com.example.Bridge", "share", new object[] { "hi", 3 } });
        var result = methods.Single(m => m.IsGenericMethod).MakeGenericMethod(typeof(int)).Invoke(null, new object[] { "com.example.Bridge", "count", new object[0] });
        Assert.Equal(0, result);
        Assert.Equal(new[] { "com.example.Bridge.share(hi, 3)", "com.example.Bridge.count()" }, AndroidJavaObject.Calls);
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

    static void AssertColor(Color expected, Color actual)
    {
        Assert.True(Mathf.Abs(expected.r - actual.r) < 0.02f && Mathf.Abs(expected.g - actual.g) < 0.02f && Mathf.Abs(expected.b - actual.b) < 0.02f
            && Mathf.Abs(expected.a - actual.a) < 0.02f, "expected " + expected + ", got " + actual);
    }

    // Plays the current stage to its clear with the auto-join.
    static void AutoClear(TestHost t)
    {
        t.Run("tap StartButton", "call Game.Game.StartAutoGacchanko", "wait 8");
        Assert.True(Stage().cleared);
    }
}
