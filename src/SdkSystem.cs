/*
 * Scene singleton that forwards banner, splash, interstitial, reward-video, more-games, channel
 * and exit requests to MarReceive.Instance, and registers itself with it as the ad listener in
 * Start. Instance is set in Awake, so it is null before this object wakes. A reward request keeps
 * its callback in videoCall until MarReceive calls RewardVideo back.
 */
using UnityEngine;

public class SdkSystem : ADListener
{
    static SdkSystem instance;

    public static SdkSystem Instance => instance;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        MarReceive.Instance.initADListener(this);
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// 显示Banner
    /// </summary>
    public void ShowBanner(string msg)
    {
        Debug.LogError("显示Banner");
        MarReceive.Instance.HideBanner();
        MarReceive.Instance.ShowBanner("0");
    }

    public void HideBanner()
    {
        MarReceive.Instance.HideBanner();
    }

    public void ShowSplash()
    {
        MarReceive.Instance.ShowSplash();
    }

    public bool getVideoFlag()
    {
        return MarReceive.Instance.getVideoFlag();
    }

    System.Action<bool> videoCall;

    /// <summary>
    /// Only one callback is held at a time; when no video is ready, a tip is shown and the callback
    /// is dropped without being called.
    /// </summary>
    public void ShowReward(System.Action<bool> action)
    {
        videoCall = action;
        if (MarReceive.Instance.getVideoFlag())
        {
            MarReceive.Instance.ShowReward();
        }
        else
        {
            Debug.Log("GUO获取失败");
            TispWin.Instance.ShowTisp("暂无视频");//暂无视频
            videoCall = null;
        }
    }

    public void ShowInters()
    {
        // Calls InvokeInters by its name after 0.8 seconds, so renaming that method breaks this
        // call.
        Invoke("InvokeInters", 0.8f);
    }

    public void InvokeInters()
    {
        Debug.LogError("显示Inters");
        if (MarReceive.Instance.getIntersFlag())
        {
            MarReceive.Instance.ShowInters();
        }
    }

    public override void RewardVideo(string code)
    {
        // A code of "1" passes true and any other code passes false; the callback is cleared
        // afterward.
        videoCall( code == "1");
        videoCall = null;

    }

    public void OpenMoreGame()
    {
        MarReceive.Instance.OpenMoreGame();
    }

    public string getChannelName()
    {
        return MarReceive.Instance.getChannelName();
    }

    public bool isSupportExit()
    {
        return MarReceive.Instance.isSupportExit();
    }

    public void Exit()
    {
        MarReceive.Instance.Exit();
    }
}
