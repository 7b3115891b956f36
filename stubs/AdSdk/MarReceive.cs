// Stand-in for the channel ad SDK (not the real library): prints ad calls as "[ad] ..." and answers from AD_* environment settings.
using System;
using UnityEngine;

// The game's ad callback receiver (SdkSystem derives from it).
public class ADListener : MonoBehaviour
{
    public virtual void RewardVideo(string code) { }
}

// Settings, read on each call: AD_VIDEO, AD_INTERS (ad ready; "0"/"false"/"no" mean not ready, default ready),
// AD_CHANNEL (channel name, default ""), AD_EXIT (exit supported, same values, default yes).
public class MarReceive
{
    public static MarReceive Instance { get; } = new MarReceive();

    ADListener listener;

    public void initADListener(ADListener l)
    {
        listener = l;
    }

    public void ShowBanner(string id) => Print("ShowBanner " + id);
    public void HideBanner() => Print("HideBanner");
    public void showBigNative() => Print("showBigNative");
    public void hideBigNative() => Print("hideBigNative");
    public void ShowSplash() => Print("ShowSplash");
    public void ShowInters() => Print("ShowInters");
    public void OpenMoreGame() => Print("OpenMoreGame");

    public bool getVideoFlag() => Flag("AD_VIDEO");
    public bool getIntersFlag() => Flag("AD_INTERS");
    public bool isSupportExit() => Flag("AD_EXIT");
    public string getChannelName() => Environment.GetEnvironmentVariable("AD_CHANNEL") ?? "";

    // The video "plays" at once and the reward is reported to the listener.
    public void ShowReward()
    {
        Print("ShowReward");
        if (listener != null) listener.RewardVideo("1");
    }

    public void Exit()
    {
        Print("Exit");
        Application.Quit();
    }

    static void Print(string what) => Console.WriteLine("[ad] " + what);

    static bool Flag(string name)
    {
        string v = Environment.GetEnvironmentVariable(name)?.Trim().ToLowerInvariant();
        return !(v == "0" || v == "false" || v == "no");
    }
}
