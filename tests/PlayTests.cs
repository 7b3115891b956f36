using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class PlayTests
{
    static List<string> Listen()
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

    [Fact]
    public void Explore()
    {
        using var t = new TestHost("MaxClearStageID=i:3\n");
        var seen = Listen();
        var log = new List<string>();
        t.Run("tap StartButton");
        foreach (var c in new[] { "swipe right", "swipe left", "swipe upleft", "swipe downright", "swipe right 2", "key LeftArrow" })
        {
            seen.Clear();
            t.Run(c);
            log.Add(c + ": " + string.Join(",", seen));
        }
        File.WriteAllLines("/tmp/explore/out.txt", log);
    }
}
