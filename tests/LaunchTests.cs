using Xunit;

public class LaunchTests
{
    // Dummy moves on to Main with the banner; the saved level's stage is built and its number shown.
    [Fact]
    public void LaunchOpensMainOnTheSavedLevelWithTheBanner()
    {
        using var t = new TestHost("MaxClearStageID=i:2\n");
        var screen = t.Run("screen");
        Assert.Contains("level 3", screen);
        Assert.Contains("stage Stage_A(Clone)", screen);
        Assert.Contains("[ad] ShowBanner 0", t.Output);
    }
}
