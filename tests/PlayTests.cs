using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Playing stages through the example's commands, and the rules that play rests on.</summary>
public class PlayTests
{
    static _StageManager Manager => UnityEngine.Object.FindObjectOfType<_StageManager>();

    static Transform Obj(string name) => EngineHost.Find(name).transform;

    static float Alpha(string canvas) => TestHost.Find<CanvasGroup>(canvas).alpha;

    static Material Mat(string obj, string name) =>
        EngineHost.Find(obj).GetComponent<Renderer>().materials.Single(m => m.name == name + " (Instance)");

    static void AssertTurned(Vector3 euler, Transform t) => AssertTurned(Quaternion.Euler(euler), t);

    static void AssertTurned(Quaternion rotation, Transform t) => Assert.True(Quaternion.Angle(rotation, t.rotation) < 1f, t.name + " turned " + t.eulerAngles);

    static void AssertAt(Vector3 position, Transform t) => Assert.True(Vector3.Distance(position, t.position) < 0.01f, t.name + " at " + t.position);

    static string Stage(string screen) => screen.Split('\n').Single(l => l.StartsWith("stage ")).Split(' ', ',')[1];

    /// <summary>The direction events of the input manager, as names, in the order they fire.</summary>
    static List<string> Directions()
    {
        var seen = new List<string>();
        var input = GacchankoInputManager.Instance;
        input.onRightSwipe.AddListener(() => seen.Add("right"));
        input.onLeftSwipe.AddListener(() => seen.Add("left"));
        input.onUpSwipe.AddListener(() => seen.Add("up"));
        input.onDownSwipe.AddListener(() => seen.Add("down"));
        input.onHidariUeSwipe.AddListener(() => seen.Add("upleft"));
        input.onMigiShitaSwipe.AddListener(() => seen.Add("downright"));
        return seen;
    }

    /// <summary>One finger from the screen centre by v in a single move, then lifted.</summary>
    static void Drag(Vector2 v)
    {
        var c = new Vector2(540f, 960f);
        foreach (var (at, phase) in new[] { (c, TouchPhase.Began), (c + v, TouchPhase.Moved), (c + v, TouchPhase.Ended) })
        {
            EngineHost.SetTouches(new Touch { fingerId = 0, position = at, phase = phase });
            EngineHost.Step();
        }
        EngineHost.SetTouches();
    }

    /// <summary>Plays both pieces of the stage by its answers: right (Animals) or left, then up on the next piece.</summary>
    static void Solve(GameHost host)
    {
        foreach (var command in new[] { Manager.appliedStageAnimation is StageAnimationForAnimals ? "swipe right" : "swipe left", "wait 3", "swipe up", "wait 5" })
        {
            host.Run(command);
        }
        Assert.True(Manager.cleared);
    }

    static StageData Pack(string name) =>
        new[] { Scenes.FreePack, Scenes.FoodsPack, Scenes.AnimalsPack }.Single(p => p.iapStageData.stageName == name);

    // Start, a left swipe turns the piece, the blocks light up, the join follows the wait, the next piece, clear.
    [Fact]
    public void PlayingAnAStageTurnsLightsJoinsAndClears()
    {
        using var t = new TestHost("MaxClearStageID=i:2\n");
        var m = Manager;
        var glow = Mat("LowBlock", "out_color");
        Assert.False(glow.IsKeywordEnabled("_EMISSION"));
        t.Run("tap StartButton", "swipe left");
        Assert.Equal(0f, Alpha("GameStartCanvas"));
        AssertTurned(new Vector3(0f, 90f, 0f), Obj("LowBlock"));
        Color.RGBToHSV(glow.GetColor("_EmissionColor"), out _, out _, out var bright);
        Assert.True(glow.IsKeywordEnabled("_EMISSION") && bright > 0.5f);
        Assert.True(TestHost.Find<ParticleSystem>("ReadyParticle").isPlaying);
        Assert.Equal(0, m.CurrentNum);
        Assert.True(EngineHost.Find("Hint1").activeInHierarchy && EngineHost.Find("Hint2").activeInHierarchy);
        t.Run("wait 0.6");
        Assert.False(m.playing);
        Assert.False(EngineHost.Find("Hint1").activeInHierarchy || EngineHost.Find("Hint2").activeInHierarchy);
        t.Run("wait 3");
        Assert.Equal(1, m.CurrentNum);
        Assert.Equal("Low", Obj("UpBlock1").parent.name);
        Assert.Contains("piece 2 of 2", t.Run("screen"));
        t.Run("swipe up", "wait 3");
        Assert.True(m.cleared);
        Assert.Contains("piece 2 of 2, cleared", t.Run("screen"));
    }

    // Animals turns the stack by the answer's axis and angle and shows the finish model; RotateWithPivot moves on too.
    [Fact]
    public void AnimalsAndPivotStagesTurnTheStackAndClear()
    {
        using (var t = new TestHost("MaxClearStageID=i:3\n"))
        {
            Assert.Equal("Stage_Animals(Clone)", Stage(t.Run("screen")));
            t.Run("tap StartButton", "swipe right", "wait 3");
            Assert.Equal(1, Manager.CurrentNum);
            AssertTurned(new Vector3(0f, 90f, 0f), Obj("Low"));
            AssertAt(new Vector3(0f, -1f, 0f), Obj("Low"));
            Assert.Equal("Low", Obj("UpBlock1").parent.name);
            Assert.False(EngineHost.Find("FinishModel").activeInHierarchy);
            t.Run("swipe up", "wait 5");
            Assert.True(Manager.cleared);
            Assert.True(EngineHost.Find("FinishModel").activeInHierarchy);
            Assert.Equal("Low", Obj("FinishModel").parent.name);
            Assert.False(EngineHost.Find("UpBlock1").activeInHierarchy);
        }
        using (var t = new TestHost("MaxClearStageID=i:4\n"))
        {
            Assert.Equal("Stage_Pivot(Clone)", Stage(t.Run("screen")));
            t.Run("tap StartButton", "swipe left", "wait 3");
            Assert.Equal(1, Manager.CurrentNum);
            AssertTurned(new Vector3(0f, 90f, 0f), Obj("Low"));
            AssertAt(new Vector3(0f, -4.8f, 0f), Obj("Low"));
            t.Run("swipe up", "wait 3");
            Assert.True(Manager.cleared);
        }
    }

    // Host swipes (diagonals too) give one event each despite crossing the threshold twice (the 0.18 s gate),
    // an arrow key turns the piece, a tap, a flick and a twist raise their events (a twist with one finger lifted
    // waits), a held swipe repeats; on a 720-pixel-wide screen a drag counts 1080 / 720 times its pixels.
    [Fact]
    public void TouchesAndKeysRaiseTheInputEvents()
    {
        using var t = new TestHost("MaxClearStageID=i:3\n");
        var input = GacchankoInputManager.Instance;
        var seen = Directions();
        var taps = 0;
        var flicks = new List<Vector2>();
        var twist = 0f;
        input.onNoDragTouchEnd.AddListener(_ => taps++);
        input.onFlick.AddListener(flicks.Add);
        input.onPinchRotate.AddListener(a => twist += a);
        t.Run("tap StartButton", "key LeftArrow");
        AssertTurned(new Vector3(0f, 90f, 0f), Obj("UpBlock1"));
        t.Run("swipe upleft");
        AssertTurned(Quaternion.Euler(0f, 0f, 90f) * Quaternion.Euler(0f, 90f, 0f), Obj("UpBlock1"));
        t.Run("swipe downright", "swipe left");
        AssertTurned(new Vector3(0f, 180f, 0f), Obj("UpBlock1"));
        Assert.Equal(new[] { "left", "upleft", "downright", "left" }, seen);
        Assert.Equal(new Vector2(-75f, 0f), flicks.Last());
        t.Run("touch");
        Assert.Equal(1, taps);
        t.Run("twist 30");
        Assert.InRange(twist, 29.9f, 30.1f);
        var errors = new StringWriter();
        var stderr = Console.Error;
        Console.SetError(errors);
        var c = new Vector2(540f, 960f);
        EngineHost.SetTouches(new Touch { fingerId = 0, position = c, phase = TouchPhase.Began }, new Touch { fingerId = 1, position = c + new Vector2(200f, 0f), phase = TouchPhase.Began });
        EngineHost.Step();
        EngineHost.SetTouches(new Touch { fingerId = 0, position = c + new Vector2(0f, 30f), phase = TouchPhase.Moved });
        EngineHost.Step();
        Console.SetError(stderr);
        Assert.DoesNotContain("Exception", errors.ToString());
        Assert.InRange(twist, 29.9f, 30.1f);
        EngineHost.SetTouches();
        seen.Clear();
        t.Run("swipe right 2");
        Assert.True(seen.Count >= 4, string.Join(",", seen));
        Assert.All(seen, d => Assert.Equal("right", d));

        using var narrow = new TestHost("MaxClearStageID=i:3\n", launch: false);
        Screen.width = 720;
        Screen.height = 1280;
        narrow.Host.Launch();
        seen = Directions();
        Drag(new Vector2(-50f, 0f));
        Assert.Equal(new[] { "left" }, seen);
    }

    // The tutorial stage turns only by the taught step (LEFT, then UP), never diagonally; its canvas shows after
    // StartButton with the step's arrow and fades when the last piece joins.
    [Fact]
    public void TutorialStageTurnsOnlyByTheTaughtSteps()
    {
        using var t = new TestHost();
        Assert.Equal("Stage_Tutorial(Clone)", Stage(t.Run("screen")));
        Assert.Equal(0f, Alpha("TutorialCanvas"));
        t.Run("tap StartButton", "swipe right", "swipe upleft", "swipe up");
        Assert.Equal(1f, Alpha("TutorialCanvas"));
        Assert.Equal(1f, TestHost.Find<Image>("LeftArrow").color.a);
        AssertTurned(Vector3.zero, Obj("LowBlock"));
        t.Run("swipe left");
        AssertTurned(new Vector3(0f, 90f, 0f), Obj("LowBlock"));
        t.Run("wait 3", "swipe right", "swipe downright");
        Assert.Equal(1, Manager.CurrentNum);
        Assert.Equal(1f, TestHost.Find<Image>("UpArrow").color.a);
        AssertTurned(new Vector3(0f, 90f, 0f), Obj("LowBlock"));
        Assert.Equal(1f, Alpha("TutorialCanvas"));
        t.Run("swipe up", "wait 0.9");
        Assert.Equal(0f, Alpha("ClearCanvas"));
        Assert.Equal(0f, Alpha("TutorialCanvas"));
        t.Run("wait 3");
        Assert.True(Manager.cleared);
    }

    // A colour set of the Game's colour data on the blocks, the dark light on "line", a background from
    // Resources Bg/1..5 (the scene's own sprite is taken away first), and StartButton starts the gameplay ripple.
    [Fact]
    public void StageLookComesFromTheColourSetBackgroundsAndRipple()
    {
        using var t = new TestHost(launch: false);
        var buildMain = (Action)Delegate.CreateDelegate(typeof(Action), typeof(Scenes).GetMethod("BuildMain", BindingFlags.NonPublic | BindingFlags.Static));
        EngineHost.RegisterScene("Main", () => { buildMain(); EngineHost.Find("BackGround").GetComponent<Image>().sprite = null; });
        t.Host.Launch();
        var set = Assert.Single(UnityEngine.Object.FindObjectOfType<Game>().stageColorData.BlockColorList,
            s => Mat("LowBlock", "out_color").color == s.lowerBlockColor && Mat("UpBlock1", "out_color").color == s.higherBlockColors[0]
                && Mat("UpBlock2", "out_color").color == s.higherBlockColors[1]);
        var line = Mat("UpBlock1", "line");
        Assert.True(line.IsKeywordEnabled("_EMISSION"));
        Assert.Equal(set.darkLightColor, line.GetColor("_EmissionColor"));
        Assert.Contains(TestHost.Find<Image>("BackGround").sprite?.name, new[] { "Bg/1", "Bg/2", "Bg/3", "Bg/4", "Bg/5" });

        var ripple = EngineHost.Find("GamePlayHamon1").GetComponent<Renderer>().material;
        Assert.Equal(0f, ripple.GetFloat("Vector1_5F0F5F19"));
        t.Run("tap StartButton", "wait 0.5");
        var early = ripple.GetFloat("Vector1_5F0F5F19");
        t.Run("wait 1");
        Assert.True(EngineHost.Find("GamePlayHamon1").activeInHierarchy && EngineHost.Find("GamePlayHamon2").activeInHierarchy);
        Assert.InRange(early, -0.19f, 0.44f);
        Assert.InRange(ripple.GetFloat("Vector1_5F0F5F19"), -0.2f, early - 0.1f);
    }

    // A clear plays its particle, shows the interstitial, saves the random draw and the level, shows the clear canvas (big native on
    // channel 1005) and Next goes on; the FOODS ad stage shows the ad sprite; level 80 shows the special canvas.
    [Fact]
    public void ClearSavesProgressShowsAdsAndTheClearCanvas()
    {
        using (var t = new TestHost("MaxClearStageID=i:5\n", launch: false))
        {
            UnityEngine.Random.InitState(7);
            t.Host.Launch();
            Environment.SetEnvironmentVariable("AD_CHANNEL", "1005");
            var drawn = Scenes.FreePack.stageList.FindIndex(s => s.stagePrefab.name + "(Clone)" == Stage(t.Run("screen")));
            t.Run("tap StartButton");
            Solve(t.Host);
            Assert.False(Manager.playing);
            Assert.True(TestHost.Find<ParticleSystem>("StageClearParticle").isPlaying);
            Assert.Contains("[ad] ShowInters", t.Output);
            Assert.Contains("[ad] showBigNative", t.Output);
            var saved = File.ReadAllText(t.PrefsFile);
            Assert.Contains("lastRandomNum=i:" + drawn + "\n", saved);
            Assert.Contains("MaxClearStageID=i:6\n", saved);
            Assert.Equal(1f, Alpha("ClearCanvas"));
            Assert.Equal(0f, Alpha("SpStageClearCanvas"));
            Assert.Equal("NextButton", TestHost.Find<Image>("NextButton").sprite.name);
            Assert.Equal("tapped NextButton\n", t.Run("tap NextButton"));
            Assert.Contains("level 7", t.Run("screen"));
            Assert.Contains("[ad] hideBigNative", t.Output);
        }
        using (var t = new TestHost())
        {
            t.Run("tap HomeButton", "tap Play_FOODS", "tap StageNode(Clone)", "tap StartButton");
            Solve(t.Host);
            Assert.Equal("AdNextButton", TestHost.Find<Image>("NextButton").sprite.name);
            Assert.DoesNotContain("showBigNative", t.Output);
        }
        using (var t = new TestHost("MaxClearStageID=i:79\n"))
        {
            t.Run("tap StartButton");
            Solve(t.Host);
            Assert.Equal(1f, Alpha("SpStageClearCanvas"));
            Assert.Equal(0f, Alpha("ClearCanvas"));
            Assert.Contains("[ad] ShowInters", t.Output);
            Assert.Equal("tapped SpNextButton\n", t.Run("tap SpNextButton"));
            Assert.Contains("level 81", t.Run("screen"));
        }
    }

    // The free level survives a restart on the same prefs file; a pack plays the tapped node's index and Next
    // plays the next index; DeleteStageDataAll resets the packs' progress.
    [Fact]
    public void ProgressSurvivesARestartAndPacksFollowTheirIndex()
    {
        using var t = new TestHost("MaxClearStageID=i:2\nStageProgress_CUTE ANIMALS_ANIMAL_01=i:1\n");
        t.Run("tap StartButton");
        Solve(t.Host);
        t.Run("tap NextButton");
        Assert.Contains("stage Stage_Animals(Clone)", t.Run("screen"));
        var again = new GameHost(t.PrefsFile);
        Assert.Equal("scene Main, level 4\n", again.Launch());
        Assert.Contains("stage Stage_Animals(Clone)", again.Run("screen"));

        again.Run("tap HomeButton");
        again.Run("tap Play_ANIMAL_01");
        Assert.Equal("tapped StageNode(Clone)\n", again.Run("tap StageNode(Clone) 2"));
        var screen = again.Run("screen");
        Assert.Contains("level 2", screen);
        Assert.Contains("stage Stage_A(Clone)", screen);
        again.Run("tap StartButton");
        Solve(again);
        again.Run("tap NextButton");
        screen = again.Run("screen");
        Assert.Contains("level 3", screen);
        Assert.Contains("stage Stage_Animals(Clone)", screen);

        Assert.Equal("ok\n", again.Run("call StageObjectFactory.StageObjectFactory.DeleteStageDataAll"));
        Assert.Equal(0, Scenes.AnimalsPack.iapStageData.Progress);
        Assert.Contains("StageProgress_CUTE ANIMALS_ANIMAL_01=i:0", File.ReadAllText(t.PrefsFile));
        Assert.Contains("MaxClearStageID=i:3", File.ReadAllText(t.PrefsFile));
    }

    // The bands of JudgeSwipeWithDiagonals. Up-right and down-left split at 45°; up-left and down-right have a diagonal band
    // above 22° and up to 75°.
    [Theory]
    [InlineData(100, 95, "right")]
    [InlineData(95, 100, "up")]
    [InlineData(-100, 40, "left")]
    [InlineData(-100, 41, "upleft")]
    [InlineData(-27, 100, "upleft")]
    [InlineData(-26, 100, "up")]
    [InlineData(-100, -95, "left")]
    [InlineData(-95, -100, "down")]
    [InlineData(100, -40, "right")]
    [InlineData(100, -41, "downright")]
    [InlineData(27, -100, "downright")]
    [InlineData(26, -100, "down")]
    public void SwipeDirectionFollowsTheAngleBands(float x, float y, string direction)
    {
        using var t = new TestHost("MaxClearStageID=i:3\n");
        var seen = Directions();
        Drag(new Vector2(x, y));
        Assert.Equal(new[] { direction }, seen);
    }

    // A swipe less than 0.18 s after the last accepted one is dropped.
    [Theory]
    [InlineData(0.15f, new[] { "up" })]
    [InlineData(0.22f, new[] { "up", "left" })]
    public void SwipesWithinTheGateAreDropped(float gap, string[] expected)
    {
        using var t = new TestHost("MaxClearStageID=i:3\n");
        var seen = Directions();
        Drag(new Vector2(0f, 100f));
        EngineHost.Step(Mathf.RoundToInt(gap * 60f) - 3);
        Drag(new Vector2(-100f, 0f));
        Assert.Equal(expected, seen);
    }

    // The piece is ready within 40° of the answer angle (Stage_A's first answer is (0, 90, 0)), about any axis.
    [Theory]
    [InlineData(0f, 39f, true)]
    [InlineData(39f, 0f, true)]
    [InlineData(0f, 41f, false)]
    [InlineData(-41f, 0f, false)]
    public void ReadyOnlyWithinFortyDegreesOfTheAnswer(float tiltX, float offsetY, bool ready)
    {
        using var t = new TestHost("MaxClearStageID=i:2\n");
        var m = Manager;
        var events = new List<bool>();
        m.onGacchankoReady.AddListener(() => events.Add(true));
        m.onGacchankoNOTReady.AddListener(() => events.Add(false));
        m.MoveObject.transform.rotation = Quaternion.Euler(tiltX, 90f + offsetY, 0f);
        m.CheckGacchankoReady(m.MoveObject.transform);
        EngineHost.Step();
        Assert.Equal(new[] { ready }, events);
    }

    // The free pack's level picks the stage: the random list (levels 1–2, in order), the stage list (3–5), specials
    // at 80 and every 50 after (alternating), never at 30; past the list a random one of the list.
    [Theory]
    [InlineData(1, "Stage_Tutorial")]
    [InlineData(2, "Stage_A")]
    [InlineData(3, "Stage_A")]
    [InlineData(5, "Stage_Pivot")]
    [InlineData(6, "Stage_A Stage_Animals Stage_Pivot")]
    [InlineData(30, "Stage_A Stage_Animals Stage_Pivot")]
    [InlineData(80, "Stage_Special1")]
    [InlineData(130, "Stage_Special2")]
    [InlineData(180, "Stage_Special1")]
    public void FreePackLevelPicksTheStage(int level, string stages)
    {
        using var t = new TestHost("MaxClearStageID=i:" + (level - 1) + "\n", launch: false);
        UnityEngine.Random.InitState(level);
        t.Host.Launch();
        var screen = t.Run("screen");
        Assert.Contains("level " + level + "\n", screen);
        Assert.Contains(Stage(screen), stages.Split(' ').Select(s => s + "(Clone)"));
        Assert.Equal(stages.StartsWith("Stage_Special"), UnityEngine.Object.FindObjectOfType<Game>().isSPStage);
    }

    // Past the list, the stage draw avoids the number saved at the last clear ("lastRandomNum").
    [Fact]
    public void RandomStageDrawAvoidsTheLastSavedNumber()
    {
        using var t = new TestHost("MaxClearStageID=i:5\nlastRandomNum=i:0\n", launch: false);
        UnityEngine.Random.InitState(6);
        t.Host.Launch();
        Assert.NotEqual("Stage_A(Clone)", Stage(t.Run("screen")));
        var draws = Enumerable.Range(0, 60).Select(_ => HyperCasual.SingletonMonoBehaviour<RandomFactory>.Instance.GetRandomNumberForStage(3)).ToList();
        Assert.Equal(new[] { 1, 2 }, draws.Distinct().OrderBy(n => n));
    }

    // Bought and reward packs play the stage at their index, wrapping around the stage list.
    [Theory]
    [InlineData("FOODS", 0, "Stage_A")]
    [InlineData("FOODS", 4, "Stage_Animals")]
    public void PacksPlayTheStageAtTheirIndex(string pack, int index, string stage)
    {
        using var t = new TestHost();
        SolroTix.SingletonMonobehaviour<StageObjectFactory>.Instance.SetCurrentStageData(Pack(pack), index);
        SceneManager.LoadScene("Main");
        t.Run("wait 0.1");
        var screen = t.Run("screen");
        Assert.Contains("level " + (index + 1) + "\n", screen);
        Assert.Equal(stage + "(Clone)", Stage(screen));
    }

    // UnClockNext opens the next stage only when the newest unlocked one (index >= Progress) was played, and only
    // in bought and reward packs.
    [Theory]
    [InlineData("FOODS_FOODS", 0, 0, 1)]
    [InlineData("FOODS_FOODS", 0, 2, 2)]
    [InlineData("CUTE ANIMALS_ANIMAL_01", 1, 1, 2)]
    [InlineData("CUTE ANIMALS_ANIMAL_01", 0, 1, 1)]
    [InlineData("FREE_NULL", 0, 0, 0)]
    public void UnClockNextOpensOnlyAfterTheNewestStage(string pack, int index, int progress, int expected)
    {
        using var t = new TestHost("StageProgress_" + pack + "=i:" + progress + "\n");
        var data = Pack(pack.Substring(0, pack.IndexOf('_')));
        var factory = SolroTix.SingletonMonobehaviour<StageObjectFactory>.Instance;
        factory.SetCurrentStageData(data, index);
        factory.UnClockNext();
        Assert.Equal(expected, data.iapStageData.Progress);
    }
}
